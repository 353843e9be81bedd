namespace Quamero.Data.S101
{
    using System.IO;
    using Quamero.Data.S100;

    /// <summary>
    /// An S-101 feature association
    /// </summary>
    public class S101FeatureAssociation : RoleAssociation
    {

        public S101FeatureAssociation() : base(new FC_Role())
        {
            this.FCFeatureAssociation = new FC_FeatureAssociation();
        }

        /// <summary>
        /// The feature must not be null, since its identifier is copied here.
        /// </summary>
        public S101FeatureAssociation(S101Feature feature, FC_FeatureAssociation fCFeatureAssociation, FC_Role role) : base(role)
        {
            this.FCFeatureAssociation = fCFeatureAssociation;
            this.S101Feature = feature;
            this.FeatureID = feature.FeatureID;
        }

        public FC_FeatureAssociation FCFeatureAssociation { get; private set; }
        /// <summary>
        /// Record identifier of the associated feature record occurrence
        /// </summary>
        public string FeatureID { get; private set; }
        public S101Feature S101Feature { get; set; }

        /// <summary>
        /// The feature identifier comes first, then the role twice (through the base and again
        /// here), then the association info, matching Write.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.FeatureID = r.ReadString();
            base.Read(r);
            this.Role.Read(r);
            this.FCFeatureAssociation.Read(r);
        }

        public void Write(BinaryWriter w)
        {
            // Written from the linked feature when it is set, otherwise from the FeatureID
            // restored by Read.
            w.Write(this.S101Feature != null ? this.S101Feature.FeatureID : this.FeatureID);
            base.Write(w);
            this.Role.Write(w);
            this.FCFeatureAssociation.Write(w);
        }
    }
}
