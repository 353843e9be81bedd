/*
 * Models an edge spatial record: its intermediate vertices, its two end nodes and its orientation.
 * Coordinate updates go into Vertices, while MakePointers turns the end nodes into From and To
 * vector pointers in the inherited VectorPointerSet, swapped when the edge does not run forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.CM93.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// Record 130
    /// </summary>
    public class EdgeRecord : SpatialRecord, IVectorRecord
    {
        /// <summary>
        /// A public field, so code can fill it directly; Coordinates2D exposes this same list.
        /// </summary>
        public List<IHOPoint2> Vertices = new List<IHOPoint2>();

        public EdgeRecord(uint rcid) : base(EntityId.Edge, RecordName.Vector, rcid)
        {
        }

        public Orientation Orientation { get; set; } = Orientation.Forward;

        public NodeRecord Point1 { get; set; }
        public NodeRecord Point2 { get; set; }

        public IEnumerable<IHOPoint2> Coordinates2D => Vertices;

        public IEnumerable<IHOPoint3> Coordinates3D => Enumerable.Empty<IHOPoint3>();

        public void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates)
        {
            // Keeps a new PointerRecordControl built from the incoming one in CoordinateControl,
            // then applies the coordinate changes to Vertices.
            CoordinateControl = new PointerRecordControl(recordControl);
            Vertices.UpdatePointers(recordControl, coordinates);
        }

        public void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates)
        {
            throw new NotImplementedException("Edges should never have 3D coordinates");
        }

        public void MakePointers()
        {
            NodeRecord fromPoint;
            NodeRecord toPoint;

            // Example: if Orientation is not Forward, Point1 = A and Point2 = B give From B and To
            // A.
            if (Orientation == IHO.Orientation.Forward)
            {
                fromPoint = Point1;
                toPoint = Point2;
            }
            else
            {
                fromPoint = Point2;
                toPoint = Point1;
            }

            // A missing node is skipped, so the edge ends with zero, one or two pointers; each
            // call appends, so calling MakePointers twice duplicates them.
            if (fromPoint != null)
            {
                var p1 = new VectorPointer
                {
                    Name = fromPoint.RecordId.RecordIdentifier,
                    TopologyIndicator = TopologyIndicator.From
                };
                VectorPointerSet.Add(p1);
            }

            if (toPoint != null)
            {
                var p2 = new VectorPointer
                {
                    Name = toPoint.RecordId.RecordIdentifier,
                    TopologyIndicator = TopologyIndicator.To
                };
                VectorPointerSet.Add(p2);
            }
        }
    }
}
