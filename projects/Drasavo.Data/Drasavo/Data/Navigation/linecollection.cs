/*
 * Observable list of Line objects: Add, Insert, Remove and Clear each set Modified and invoke
 * OnUpdate, while the indexer setter replaces an item without either.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Collections;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;
using System.Xml.Serialization;


namespace Drasavo.Data.Navigation
{
  [Serializable]
  public class LineCollection : IEnumerable<Line>
  {
    /// <summary>
    /// Not serialized, so observers are not restored by XML deserialization.
    /// </summary>
    [XmlIgnore]
    public System.Action OnUpdate { get; set; }

    List<Line> lines = new List<Line>();

    public IEnumerator<Line> GetEnumerator()
    {
      return ((IEnumerable<Line>)lines).GetEnumerator();
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable<Line>)lines).GetEnumerator();
    }

    public int Count
    {
      get
      {
        return lines.Count;
      }
    }

    private void NotifyObservers()
    {
      if (OnUpdate != null)
        OnUpdate();
    }

    public Line this[int i]
    {
      get
      {
        return lines[i];
      }
      set
      {
        lines[i] = value;
      }
    }

    public Line SelectedLine { get; set; }

    public int IndexOf(Line line)
    {
      return lines.IndexOf(line);
    }

    private bool modified;

    public bool Modified
    {
      get { return modified; }
      set { modified = value; }
    }

    /// <summary>
    /// Anything that is not a Line is ignored without error.
    /// </summary>
    public void Add(object obj)
    {
      if (obj is Line)
        AddLine((obj as Line));
    }

    /// <summary>
    /// A line already present is not added again, yet it is still adopted by this collection,
    /// flagged as modified and reported to observers.
    /// </summary>
    public void AddLine(Line line)
    {
      if (IndexOf(line) < 0)
        lines.Add(line);

      line.LineCollection = this;

      modified = true;
      NotifyObservers();
    }

    /// <summary>
    /// Unlike AddLine, inserts without a duplicate check and leaves the line's LineCollection
    /// unchanged.
    /// </summary>
    public void Insert(int index, Line line)
    {
      lines.Insert(index, line);
      modified = true;
      NotifyObservers();
    }

    public void Remove(Line line)
    {
      lines.Remove(line);
      modified = true;
      NotifyObservers();
    }

    public void Clear()
    {
      lines.Clear();
      modified = true;
      NotifyObservers();
    }

  }

}
