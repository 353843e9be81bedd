/*
 * Holds an ordered list of PositionLine items and tells an observer when it changes. Each mutating
 * method sets the modified flag and then calls OnUpdate if one is assigned, so the callback sees
 * the updated list. Callers can reset Modified. SelectedIndex is not adjusted when lines are added
 * or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Drasavo.Data.Navigation
{
    [Serializable()]
    public class PositionLineCollection : IEnumerable<PositionLine>
    {
        private List<PositionLine> lines = new List<PositionLine>();
        private bool modified = false;

        public System.Action OnUpdate { get; set; }

        public IEnumerator<PositionLine> GetEnumerator()
        {
            return lines.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return lines.GetEnumerator();
        }

        public int IndexOf(PositionLine line)
        {
            return lines.IndexOf(line);
        }

        /// <summary>
        /// Items that are not PositionLine instances, null included, are ignored without notifying
        /// anyone.
        /// </summary>
        public void Add(object obj)
        {
            if (obj is PositionLine)
                AddLine(obj as PositionLine);
        }

        public void AddLine(PositionLine line)
        {
            // A line that is already present is not added again, but its back-reference is still
            // set and observers are still notified.
            if (IndexOf(line) < 0)
                lines.Add(line);
            line.PositionLineCollection = this;
            modified = true;
            NotifyObservers();
        }

        public void Insert(int index, PositionLine line)
        {
            lines.Insert(index, line);
            modified = true;
            NotifyObservers();
        }

        public void Remove(PositionLine line)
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

        public int SelectedIndex { get; set; } = 0;

        public PositionLine SelectedItem
        {
            get
            {
                // An index at or past Count returns a new empty PositionLine. For example, with 2
                // lines and SelectedIndex 2, nothing is read from the list.
                if (lines.Count <= SelectedIndex) return new PositionLine();
                return lines[SelectedIndex];
            }
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        private void NotifyObservers()
        {
            if (OnUpdate != null)
                OnUpdate();
        }
    }
}
