/*
 * Links a feature to an information object by ObjectID, under a feature-catalogue role and
 * information association definition, and serializes that link. Read and Write share one order:
 * the role through the base class, then ObjectID, then the association definition.
 */
namespace Quamero.Data.S101
{
    using System.IO;
    using Quamero.Data.S100;

    /// <summary>
    /// An S-101 feature information association
    /// </summary>
    public class S101InformationAssociation : RoleAssociation
    {
        /// <summary>
        /// Empty role and definition objects are created so that Read has instances to fill.
        /// </summary>
        public S101InformationAssociation() : base(new FC_Role())
        {
            this.FCInformationAssociation = new FC_InformationAssociation();
        }

        public S101InformationAssociation(string objectID, FC_InformationAssociation informationAssociation, FC_Role role) : base(role)
        {
            this.FCInformationAssociation = informationAssociation;
            this.ObjectID = objectID;
        }

        public string ObjectID { get; private set; }
        public S101Attribute S101Attribute { get; set; }

        public FC_InformationAssociation FCInformationAssociation { get; private set; }

        public void Read(BinaryReader r)
        {
            base.Read(r);
            this.ObjectID = r.ReadString();
            this.FCInformationAssociation.Read(r);
        }

        public void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(this.ObjectID);
            this.FCInformationAssociation.Write(w);
        }
    }
}
