/*
 * Reads the three numbers of an object identifier field in order and exposes only the middle one,
 * converted to int, as ID.
 */
using Drasavo.Data.S57;

namespace Quamero.Data.S101
{
    public class S101FeatureObjectIdentifier : S101BaseField
    {
        private int agen;
        private int fidn;
        private int fids;

        public S101FeatureObjectIdentifier(S101FieldArea fieldArea)
        {
            agen = fieldArea.GetB12(ref offset);
            fidn = (int)fieldArea.GetB14(ref offset);
            fids = fieldArea.GetB12(ref offset);
        }

        public int ID { get { return fidn; } }
    }
}
