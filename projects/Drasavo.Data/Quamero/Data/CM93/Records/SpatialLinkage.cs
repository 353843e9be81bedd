using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// A feature's link to a spatial record; the pointer takes the record's identifier when made.
    /// </summary>
    public class SpatialLinkage
    {
        public SpatialLinkage(SpatialRecord record, SpatialPointer pointer)
        {
            Record = record;
            this.pointer = pointer;
        }

        public SpatialRecord Record { get; }

        /// <summary>
        /// A field, so UpdateDecoder can set the orientation and mask in place.
        /// </summary>
        public SpatialPointer pointer;

        public SpatialPointer GetPointer()
        {
            var result = pointer;
            result.Name = Record.RecordDetails.RecordIdentifier;
            return result;
        }
    }
}
