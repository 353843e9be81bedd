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
            Pointer = pointer;
        }

        public SpatialRecord Record { get; }

        public SpatialPointer Pointer { get; }

        public SpatialPointer GetPointer()
        {
            var pointer = Pointer;
            pointer.Name = Record.RecordDetails.RecordIdentifier;
            return pointer;
        }
    }
}
