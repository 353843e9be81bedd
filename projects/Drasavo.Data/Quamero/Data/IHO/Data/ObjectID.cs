/*
 * Holds the identity of a feature object as producing agency, feature identification number and
 * subdivision, plus a 64-bit object identifier. The first constructor builds it from the three
 * parts and derives the identifier when none is given. The copy constructor takes all four values
 * from any IObjectIdentification. ToString prints only the three parts, separated by spaces, so
 * two objects that differ only in identifier print the same.
 */
using System;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.IHO.Data {
    /// <summary>
    /// Object ID for an IHO feature object (IHO S-57 ed3.1 8.3.2 Object identification)
    /// 
    /// Unicode version includes the object identification UID
    /// </summary>
    public class ObjectID : IObjectIdentification {

        public ObjectID(ushort agen, uint fidn, ushort fids, ulong objectUID = 0) {
            ProducingAgency = agen;
            FeatureIdentificationNumber = fidn;
            FeatureIdentificationSubdivision = fids;
            // Zero means no identifier was passed. DefaultUID reads the three properties, so they
            // must be assigned on the lines above first.
            ObjectIdentifier = objectUID == 0 ? DefaultUID() : objectUID;
        }

        public ObjectID(IObjectIdentification objectId) {
            ProducingAgency = objectId.ProducingAgency;
            FeatureIdentificationNumber = objectId.FeatureIdentificationNumber;
            FeatureIdentificationSubdivision = objectId.FeatureIdentificationSubdivision;
            ObjectIdentifier = objectId.ObjectIdentifier;            
        }

        #region IObjectIdentification Members

        public ushort ProducingAgency { get; set; }
        public uint FeatureIdentificationNumber { get; set; }
        public ushort FeatureIdentificationSubdivision { get; set; }
        public ulong ObjectIdentifier { get; set; }

        #endregion

        public override string ToString() {
            return String.Format("{0} {1} {2}", ProducingAgency, FeatureIdentificationNumber, FeatureIdentificationSubdivision);
        }

        /// <summary>
        /// Packs agency into bits 48-63, number into bits 16-47 and subdivision into bits 0-15. For
        /// example, agency 1, number 2 and subdivision 3 give 0x0001000000020003; the fields cannot
        /// overlap because each type's width fits its slot.
        /// </summary>
        private ulong DefaultUID() {
            return ((ulong)ProducingAgency) << 48 | ((ulong)FeatureIdentificationNumber) << 16 | FeatureIdentificationSubdivision;
        }
    }
}
