/*
 * Holds a begin and end time for a database item. Both are written as invariant-culture strings by
 * Write and parsed back in the same order by Read. Handlers set on OnUpdate run when DoUpdate is
 * called.
 */
using System;
using System.IO;
using System.Globalization;
using Drasavo;

namespace Quamero.Data.S100.S100 
{
    public class S100_TemporalExtent : IDBItem
    {
        public DateTime TimeInstantBegan;
        public DateTime TimeInstantEnd;

        public Action OnUpdate { get; set; }

        public void DoUpdate() {
            OnUpdate?.Invoke();
        }
        
        public virtual void Read(BinaryReader r) {
            // If either string fails to parse or the stream runs out, the exception is swallowed.
            // The begin time may already be set while the end keeps its earlier value.
            try {
                TimeInstantBegan = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture);
                TimeInstantEnd = DateTime.Parse(r.ReadString(), CultureInfo.InvariantCulture);
            } catch { }
        }
        
        public virtual void Write(BinaryWriter w) {
            w.Write(TimeInstantBegan.ToString(CultureInfo.InvariantCulture));
            w.Write(TimeInstantEnd.ToString(CultureInfo.InvariantCulture));
        }
    }
}
