/*
 * Stores one dataset coverage area (an identifier, a polygon as text, a bounding extent and three
 * display scales) and serialises it as a sequence of fields. Read must consume fields in exactly
 * the order Write produces them, with an int presence flag before each optional part. Intersects
 * first tests a segment against the bounding box, widened when a proximity is given. When polygon
 * text exists, it then tests the segment against the polygon built from that text.
 */
using System.IO;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using Quamero.Data.S100.S100;
using Drasavo.Data.ENC;
using PureHDF;
using Quamero.Data.S100.Common;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;

namespace Quamero.Data.S100
{
    public class S100_DataCoverage : IDBItem
    {
        
        public string ID;
        // GM_Polygon
        public string LineString;
        public S100_Extent Bounds;
        public int OptimumDisplayScale;
        public int MaximumDisplayScale;
        public int MinimumDisplayScale;

        public void Read(BinaryReader r)
        {
            // Any nonzero flag means a string follows; Write only ever emits 1 or 0.
            if (r.ReadInt32() != 0)
                this.ID = r.ReadString();
            if (r.ReadInt32() != 0)
                this.LineString = r.ReadString();
            // Bounds stays null when the flag is zero.
            if (r.ReadInt32() > 0)
            {
                Bounds = new S100_Extent();
                Bounds.Read(r);
            }
            this.OptimumDisplayScale = r.ReadInt32();
            this.MaximumDisplayScale = r.ReadInt32();
            this.MinimumDisplayScale = r.ReadInt32();
        }

        public void Write(BinaryWriter w)
        {
            if (ID != null)
            {
                w.Write(1);
                w.Write(ID);
            }
            else
                w.Write((int)0);
            if (LineString != null)
            {
                w.Write(1);
                w.Write(LineString);
            }
            else
                w.Write((int)0);
            // Read treats any positive flag as present, so the 1 written here is what it relies
            // on.
            if(Bounds == null)
                w.Write(0);
            else
            {
                w.Write(1);
                this.Bounds.Write(w);
            }
            w.Write(OptimumDisplayScale);
            w.Write(MaximumDisplayScale);
            w.Write(MinimumDisplayScale);
        }

        public System.Action OnUpdate { get; set; }
        public void DoUpdate() { OnUpdate?.Invoke(); }

        /// <summary>
        /// Proximity is in nautical miles. Without Bounds the answer is always false. When the box
        /// test passes but there is no polygon text, the box hit alone counts as an intersection.
        /// </summary>
        public bool Intersects(GPoint startPoint, GPoint endPoint, double proximity = 0)
        {
            // Two-point polyline passed to LineIntersects for the polygon test.
            var line = new List<GPoint> { startPoint, endPoint };
            if (Bounds == null)
                return false;
            var box = proximity == 0 ? Bounds.GBounds : Bounds.GBounds.GetExpandedByNauticalMiles(proximity);
            if (box.Intersects(startPoint, endPoint))
            {
                if (LineString != null)
                {
                    var polygon = GPoint.CreatePointsFromLineString(LineString);
                    if (proximity == 0)
                    {
                        var polygonTester = new PolygonTester(polygon, Bounds.GBounds, true, Query.cCoincidence);
                        // Either a hit from the tester's enclosure check or a crossing of the
                        // segment counts as an intersection.
                        return polygonTester.IntersectCompletelyEnclosed || polygonTester.LineIntersects(line);
                    }
                    else
                    {
                        var bounds = Bounds.GBounds.GetExpandedByNauticalMiles(proximity);
                        // Dividing nautical miles by the degrees-to-minutes factor gives degrees,
                        // because one nautical mile spans one minute of arc. The tester then works
                        // in the same units as the polygon coordinates.
                        double proximityDeg = proximity / Drasavo.Data.Navigation.GeogPosition.DEGREEStoMINUTES;
                        var polygonTesterProximity = new PolygonTester(polygon, bounds,true, proximityDeg);
                        return polygonTesterProximity.IntersectCompletelyEnclosed || polygonTesterProximity.LineIntersects(line);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
