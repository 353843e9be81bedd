/*
 * Rebuilds a shape's rings from its flat point list and writes them back into the same shape,
 * which is also returned. Each y value is clamped to the range -85 to 85. A ring closes when a
 * point equals that ring's first point, and the next point then starts a new ring. The closed
 * rings are joined back into Points, and each ring's start index is recorded as a part start.
 */
using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    public class BELRITIACatalogueShapeHelper
    {
        public static Shape CalcParts(ref Shape shape)
        {
            List<List<GPoint>> rings = new List<List<GPoint>>();
            List<int> partStarts = new List<int>();
            GPoint ringStart;
            ringStart = default(GPoint);
            GPoint clampedPoint;
            List<GPoint> currentRing = new List<GPoint>();
            bool startNewRing = true;
            for (int i = 0; i < shape.Points.Length; i++)
            {
                double B = shape.Points[i].y;
                double L = shape.Points[i].x;
                if (B > 85)
                    B = 85;
                if (B < -85)
                    B = -85;
                clampedPoint = new GPoint(L, B);
                if (startNewRing)
                {
                    ringStart = clampedPoint;
                    currentRing = new List<GPoint>();
                    currentRing.Add(ringStart);
                    startNewRing = false;
                }
                else
                {
                    currentRing.Add(clampedPoint);
                    // The test uses clamped values. For points A,B,C,A,D,E,D the rings are A-B-C-A
                    // and D-E-D, with part starts 0 and 4. Points after the last closing point
                    // belong to no ring and are dropped.
                    if (clampedPoint.x == ringStart.x && clampedPoint.y == ringStart.y)
                    {
                        rings.Add(currentRing);
                        startNewRing = true;
                    }
                }
            }
            partStarts.Clear();
            List<GPoint> allPoints = new List<GPoint>();
            foreach (List<GPoint> ring in rings)
            {
                partStarts.Add(allPoints.Count);
                allPoints.AddRange(ring);
            }
            // Only the first NumParts of the computed part starts are kept.
            shape.SetParts(partStarts.GetRange(0, shape.NumParts).ToArray());
            shape.Points = allPoints.ToArray();
            shape.DbaseRecord = (shape.DbaseRecord);
            currentRing.Clear();
            partStarts.Clear();
            rings.Clear();
            return shape;
        }
    }
}
