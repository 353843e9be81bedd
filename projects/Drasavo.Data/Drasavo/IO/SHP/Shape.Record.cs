/*
 * Turns the bytes of one shapefile record into a Shape, and builds projected copies of a Shape.
 * The constructor reads the fields in file order, advancing one offset through the content. It
 * sets the part starts and the 2D points, and the Z values where the type has them. If a
 * projection is given, it hands off to ProjectPoints, which is shared with Project.
 */
using System;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    // --- The parts of Shape that need IProjection (Drasavo.Data.Navigation).
    public partial class Shape
    {
        /// <summary>
        /// Decodes a shapefile record's content (shape type, box, part starts, points, then the Z
        /// and M blocks where the type has them); a projection, when given, is applied to every
        /// point and the bounds are then taken from the projected points.
        /// </summary>
        public Shape(ShapeType type, byte[] recordContent, IProjection projection)
        {
            Type = type;
            // Offset 4 skips the shape type integer that opens the record content; the type is
            // taken from the parameter instead.
            int pos = 4;
            // The box is stored as xmin, ymin, xmax, ymax, which matches the (left, bottom, right,
            // top) order the GBounds constructor takes.
            Bounds = new GBounds(BitConverter.ToDouble(recordContent, pos), BitConverter.ToDouble(recordContent, pos + 8),
                BitConverter.ToDouble(recordContent, pos + 16), BitConverter.ToDouble(recordContent, pos + 24));
            pos += 32;
            // Multipoint records carry no part count or part starts, so they keep one part
            // starting at 0 (the array's default).
            bool multiPoint = type == ShapeType.MultiPoint || type == ShapeType.MultipointM || type == ShapeType.MultipointZ;
            int numParts = 1;
            if (!multiPoint)
            {
                numParts = BitConverter.ToInt32(recordContent, pos);
                pos += 4;
            }
            int numPoints = BitConverter.ToInt32(recordContent, pos);
            pos += 4;
            int[] starts = new int[numParts];
            if (!multiPoint)
            {
                for (int i = 0; i < numParts; i++, pos += 4)
                {
                    starts[i] = BitConverter.ToInt32(recordContent, pos);
                }
            }
            SetParts(starts);
            GPoint[] pts = new GPoint[numPoints];
            for (int i = 0; i < numPoints; i++, pos += 16)
            {
                pts[i] = new GPoint(BitConverter.ToDouble(recordContent, pos), BitConverter.ToDouble(recordContent, pos + 8));
            }
            // The Z block is a 16-byte z range followed by one double per point. For example, 2
            // parts and 5 points put the points at offset 52, so the Z values need 52 + 80 + 16 +
            // 40 = 188 bytes. Shorter content leaves Points3 as its empty default.
            if (HasZ && pos + 16 + 8 * numPoints <= recordContent.Length)
            {
                pos += 16;
                GPoint3[] pts3 = new GPoint3[numPoints];
                for (int i = 0; i < numPoints; i++, pos += 8)
                {
                    pts3[i] = new GPoint3(pts[i].x, pts[i].y, BitConverter.ToDouble(recordContent, pos));
                }
                Points3 = pts3;
            }
            // Without a projection, Bounds stays the box stored in the record rather than being
            // recomputed.
            Points = pts;
            if (projection != null)
            {
                ProjectPoints(projection);
            }
        }

        /// <summary>
        /// A copy with every point projected.
        /// </summary>
        public Shape Project(IProjection projection)
        {
            // MemberwiseClone shares the arrays, so both point arrays are cloned before projecting
            // and the source shape stays unchanged.
            Shape result = (Shape)MemberwiseClone();
            result.points = (GPoint[])points.Clone();
            result.Points3 = Points3 == null ? null : (GPoint3[])Points3.Clone();
            result.ProjectPoints(projection);
            return result;
        }

        private void ProjectPoints(IProjection projection)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = projection.Project(points[i]);
            }
            if (Points3 != null)
            {
                for (int i = 0; i < Points3.Length; i++)
                {
                    // Only x and y are projected; each z value is carried over as it is.
                    GPoint p = projection.Project(Points3[i].x, Points3[i].y);
                    Points3[i] = new GPoint3(p.x, p.y, Points3[i].z);
                }
            }
            // Bounds are recalculated here, so after projection they describe the projected
            // points.
            CalcExtents();
        }
    }
}
