/*
 * Geographic position belonging to a Line; it reports its place in that line and forwards its
 * updates to the line's observers.
 */
using Drasavo.IO.Spatial;
using System;
using System.ComponentModel;
using Quamero.Data.IHO;
using System.Xml.Serialization;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.Navigation
{
  [Serializable]
  public class LinePoint : GeogPosition, INotifyPropertyChanged
  {
    public LinePoint() { }

    public LinePoint(GPoint point) : base(point) { }

    public LinePoint(double latitude, double longitude)
      : base(latitude, longitude, true)
    {
    }

    public LinePoint(double latitude, double longitude, Line line)
      : base(latitude, longitude, true)
    {
      if (line != null)
        Line = line;
    }

    [System.Xml.Serialization.XmlIgnore]
    public Drasavo.Data.Navigation.Line Line { get; set; }

    /// <summary>
    /// One-based position within the owning line, or -1 when the point has no line.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public int Number
    {
      get
      {
        if (Line != null)
          return Line.IndexOf(this) + 1;
        return -1;
      }
    }

    /// <summary>
    /// Forwards the change to the owning line so its observers see point edits; an unowned point
    /// notifies nobody.
    /// </summary>
    public override void DoUpdate()
    {
      if (Line != null)
        Line.NotifyObservers();
    }

  }
}
