/*
 * Declares a Feature subtype adding no members; each constructor only forwards its arguments to
 * the base.
 */
using Drasavo.Data.S57;
using Quamero.Data.IHO;

namespace Drasavo.Data.IHO
{
    public class Meta : Feature
    {
        public Meta(S57FeatureRecordObjectIdentifierField objectID, S57FeatureRecordIdentifierField recordID)
		: base(objectID, recordID)
		{
		}

        /// <summary>
        /// Second way to build one, from a single numeric identifier.
        /// </summary>
        public Meta(ulong identifier)
        : base(identifier)
        {
        }
    }
}
