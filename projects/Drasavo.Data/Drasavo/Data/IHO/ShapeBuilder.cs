/*
 * Turns IHO features and their spatial links into Shape geometry. Point features become multipoint
 * shapes, areas become polygons by chaining edges into closed rings, and single edge links become
 * polylines. Each edge contributes its start node, its interior points and its end node, and
 * AddPointData reverses them when the link runs backward.
 */
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Quamero.Data.IHO;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.IHO
{
    public static class ShapeBuilder
    {
        public static Shape BuildPointCollection(Feature pointFeature)
        {
            // Counts all points first so the shape's arrays can be sized once before copying.
            int sizePoint = 0, sizePointZ = 0;

            for(int index = 0; index < pointFeature.IsLocatedBy.Count(); index++)
            {
                var spatialLink = pointFeature.IsLocatedBy[index];
                sizePoint += spatialLink.spatial.CoordinateList2D.Count;
                sizePointZ += spatialLink.spatial.CoordinateList3D.Count;
            }

            Shape shape = null;

            // Any 3D coordinate switches the shape to MultipointM and adds a Points3 array; the 2D
            // points still go to Points.
            if(sizePointZ > 0)
            {
                shape = new Shape(ShapeType.MultipointM, sizePoint);

                shape.Points3 = new GPoint3[sizePointZ];
            }
            else
            {
                shape = new Shape(ShapeType.MultiPoint, sizePoint);
            }

            // Running offsets place each link's points after those of the previous link.
            int offset2D = 0, offset3D = 0;

            for(int index = 0; index < pointFeature.IsLocatedBy.Count(); index++)
            {
                SpatialLink link = pointFeature.IsLocatedBy[index];

                for(int index2D = 0; index2D < link.spatial.CoordinateList2D.Count; index2D++)
                {
                    GPoint gpoint = link.spatial.CoordinateList2D[index2D];

                    shape.Points[offset2D + index2D] = gpoint;
                }

                for(int index3D = 0; index3D < link.spatial.CoordinateList3D.Count; index3D++)
                {
                    GPoint3 gpoint3 = link.spatial.CoordinateList3D[index3D];

                    shape.Points3[offset3D + index3D] = gpoint3;
                }

                offset2D += link.spatial.CoordinateList2D.Count;
                offset3D += link.spatial.CoordinateList3D.Count;
            }

            shape.CalcExtents();

            return shape;
        }


        public static Shape BuildAreaPolygon(Feature areaFeature)
        {
            List<int> parts = new List<int>();
            List<GPoint> points = new List<GPoint>();

            ConnectedNode startingNode = null;
            ConnectedNode endNode = null;

            // Index in points where the current ring began; it is pushed to parts when the ring
            // closes.
            int currPosition = 0;
            for (int spatialIndex = 0; spatialIndex < areaFeature.IsLocatedBy.Count(); spatialIndex++)
            {
                SpatialLink link = areaFeature.IsLocatedBy[spatialIndex];

                Edge edge = link.spatial as Edge;

                if (edge != null)
                {
                    ConnectedNode nodeA = link.isForward ? edge.StartNode : edge.EndNode;
                    ConnectedNode nodeB = link.isForward ? edge.EndNode : edge.StartNode;

                    // Skipping nodeA when it equals the previous edge's end node keeps the shared
                    // point from repeating: forward edges A→B, B→C and C→A give A, e1, B, e2, C,
                    // e3, A, and the third edge closes a ring at part 0.
                    if (nodeA != null && nodeA != endNode)
                    {
                        AddPointData(points, nodeA.CoordinateList2D, link.isForward);
                    }

                    AddPointData(points, edge.CoordinateList2D, link.isForward);

                    if (nodeB != null)
                    {
                        AddPointData(points, nodeB.CoordinateList2D, link.isForward);
                    }

                    // A ring closes when the edge ends at the ring's first node or at its own
                    // start node; a missing end node also matches while no ring is open.
                    if (nodeB == startingNode || nodeB == nodeA)
                    {
                        parts.Add(currPosition);
                        currPosition = points.Count;
                        endNode = null;
                        startingNode = null;
                    }
                    else
                    {
                        endNode = nodeB;
                        if (startingNode == null)
                        {
                            startingNode = nodeA;
                        }
                    }
                }
            }

            // When no ring closed, all points form one part starting at 0.
            if(parts.Count == 0 && points.Count > 0)
            {
                parts.Add(0);
            }

            if(points.Count == 0)
            {
                // Returns null rather than an empty polygon.
                return null;
            }

            return new Shape(ShapeType.Polygon,points,parts);
        }

        public static Shape BuildLine(SpatialLink link)
        {
            Edge edgeLink = link.spatial as Edge;

            if(edgeLink == null)
            {
                // Only edges can be drawn as lines.
                throw new System.ArgumentException("Given spatial is not an edge");
            }

            // One part, starting at index 0.
            int[] parts = new int[1];

            List<GPoint> points = new List<GPoint>();

            ConnectedNode nodeA = link.isForward ? edgeLink.StartNode : edgeLink.EndNode;

            if(nodeA != null)
            {
                AddPointData(points, nodeA.CoordinateList2D, link.isForward);
            }

            AddPointData(points, edgeLink.CoordinateList2D, link.isForward);

            ConnectedNode nodeB = link.isForward ? edgeLink.EndNode : edgeLink.StartNode;

            if(nodeB != null)
            {
                AddPointData(points, nodeB.CoordinateList2D, link.isForward);
            }

            return new Shape(ShapeType.PolyLine,points,parts);
        }


        private static void AddPointData(List<GPoint> points, List<GPoint> input, bool forward)
        {
            if(forward)
            {
                points.AddRange(input);
            }
            else
            {
                // Reversed copy for links that run against the edge's stored direction.
                for(int index = input.Count - 1; index >= 0; index--)
                {
                    points.Add(input[index]);
                }
            }
        }

    }
}
