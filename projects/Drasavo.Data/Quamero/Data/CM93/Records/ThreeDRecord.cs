/*
 * Models a 3D spatial record whose coordinates are a list of 3D points; 2D coordinate updates are
 * ignored and Coordinates2D is always empty.
 */
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.CM93.Data;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// Record 110
    /// </summary>
    public class ThreeDRecord : SpatialRecord, IVectorRecord
    {
        /// <summary>
        /// Uses EntityId.ThreeD and RecordName.Pointers, the same record name NodeRecord uses.
        /// </summary>
        public ThreeDRecord(uint rcid) : base(EntityId.ThreeD, RecordName.Pointers, rcid)
        {
        }

        // Coordinates

        //2d points will never exist.
        public IEnumerable<IHOPoint2> Coordinates2D => Enumerable.Empty<IHOPoint2>();

        public List<IHOPoint3> Points { get; } = new List<IHOPoint3>();

        public IEnumerable<IHOPoint3> Coordinates3D => Points;

        public void MakePointers()
        {
        }

        public void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates)
        {
        }

        public void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates)
        {
            // Records a control built from the incoming one, then applies the changes to Points,
            // which Coordinates3D exposes.
            CoordinateControl = new PointerRecordControl(recordControl);
            Points.UpdatePointers(recordControl, coordinates);
        }
    }
}
