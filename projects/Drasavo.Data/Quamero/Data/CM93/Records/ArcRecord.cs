/*
 * Models an arc spatial record as a SpatialRecord that yields no 2D or 3D coordinates and whose
 * MakePointers adds no vector pointers.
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
    public class ArcRecord : SpatialRecord, IVectorRecord
    {
        /// <summary>
        /// Passes EntityId.Arc, which the base constructor casts to a byte in the record ID,
        /// together with RecordName.Vector.
        /// </summary>
        public ArcRecord(uint rcid) : base(EntityId.Arc, RecordName.Vector, rcid)
        {
        }

        /// <summary>
        /// A new empty sequence each read, so callers see zero vertices.
        /// </summary>
        public IEnumerable<IHOPoint2> Coordinates2D => Enumerable.Empty<IHOPoint2>();

        public IEnumerable<IHOPoint3> Coordinates3D => Enumerable.Empty<IHOPoint3>();

        public void MakePointers()
        {
        }

        public void UpdateCoordinates2D(IPointerRecordControl recordControl, IEnumerable<IHOPoint2> coordinates)
        {
            throw new NotImplementedException();
        }

        public void UpdateCoordinates3D(IPointerRecordControl recordControl, IEnumerable<IHOPoint3> coordinates)
        {
            throw new NotImplementedException();
        }
    }
}
