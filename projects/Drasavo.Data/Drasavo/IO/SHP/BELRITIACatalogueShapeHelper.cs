using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    public class BELRITIACatalogueShapeHelper
    {
        /// <summary>
        /// Splits the points into closed rings, each ending where a point repeats the ring's first
        /// point, and makes each ring a part with the clamped points. Points after the last closed
        /// ring are dropped.
        /// </summary>
        public static Shape CalcParts(ref Shape shape)
        {
            List<List<GPoint>> list = new List<List<GPoint>>();
            List<int> list3 = new List<int>();
            GPoint point;
            point = default(GPoint);
            GPoint item;
            List<GPoint> list2 = new List<GPoint>();
            bool flag = true;
            for (int i = 0; i < shape.Points.Length; i++)
            {
                double B = shape.Points[i].y;
                double L = shape.Points[i].x;
                // Latitude is clamped to the range -85 to 85, so 89.5 becomes 85 and -90 becomes
                // -85, while longitude is left as it is.
                if (B > 85)
                    B = 85;
                if (B < -85)
                    B = -85;
                item = new GPoint(L, B);
                if (flag)
                {
                    point = item;
                    list2 = new List<GPoint>();
                    list2.Add(point);
                    flag = false;
                }
                else
                {
                    list2.Add(item);
                    if (item.x == point.x && item.y == point.y)
                    {
                        list.Add(list2);
                        flag = true;
                    }
                }
            }
            list3.Clear();
            List<GPoint> list4 = new List<GPoint>();
            foreach (List<GPoint> list5 in list)
            {
                list3.Add(list4.Count);
                list4.AddRange(list5);
            }
            // Only the first NumParts ring starts are kept. GetRange throws if fewer closed rings
            // were found than NumParts.
            shape.SetParts(list3.GetRange(0, shape.NumParts).ToArray());
            shape.Points = list4.ToArray();
            shape.DbaseRecord = (shape.DbaseRecord);
            list2.Clear();
            list3.Clear();
            list.Clear();
            return shape;
        }
    }
}
