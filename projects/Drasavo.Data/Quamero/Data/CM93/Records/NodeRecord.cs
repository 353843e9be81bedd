/*
 * Models a node spatial record holding one 2D point, kept as the sole entry of a coordinate list
 * so that list can serve as Coordinates2D and take pointer-style coordinate updates.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.CM93.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// Record 110
    /// </summary>
    public class NodeRecord : SpatialRecord, IVectorRecord
    {
        /// <summary>
        /// Starts with a single (0, 0) point so Point can read and write index 0 before any update.
        /// </summary>
        private readonly List<IHOPoint2> coordinates = new List<IHOPoint2>(new[] { new IHOPoint2(0, 0) });

        public NodeRecord(uint rcid) : base(EntityId.Node, RecordName.Pointers, rcid)
        {
        }

        public IHOPoint2 Point
        {
            get { return coordinates[0]; }
            set
            {
                coordinates[0] = value;
            }
        }

        public IEnumerable<IHOPoint2> Coordinates2D => coordinates;

        public IEnumerable<IHOPoint3> Coordinates3D => Array.Empty<IHOPoint3>();

        public void MakePointers()
        {
        }

        /// <summary>
        /// Point still reads index 0 afterwards, so the list must keep at least one entry.
        /// </summary>
        public void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates)
        {
            CoordinateControl = new PointerRecordControl(recordControl);
            this.coordinates.UpdatePointers(recordControl, coordinates);
        }

        public void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates)
        {
        }
    }
}
