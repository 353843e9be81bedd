using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    /// <summary>
    /// A feature's link to another feature; the pointer takes that feature's long name when made.
    /// </summary>
    public class FeatureLinkage
    {
        public FeatureLinkage(FeatureRecord feature, FeaturePointer pointer)
        {
            Feature = feature;
            Pointer = pointer;
        }

        public FeatureRecord Feature { get; }

        public FeaturePointer Pointer { get; }

        public FeaturePointer GetPointer()
        {
            var pointer = Pointer;
            pointer.LongName = Feature.ObjectDetails.ObjectIdentifier;
            return pointer;
        }
    }
}
