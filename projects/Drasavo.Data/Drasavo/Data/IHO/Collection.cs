/*
 * A feature that carries a CollectionLabel and stores it as four bytes after the base feature's
 * fields in its binary form.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System.IO;
namespace Drasavo.Data.IHO
{
    public class Collection : Feature
    {
        private CollectionLabel collectionLabel;

        public Collection(global::Quamero.Data.IHO.Model.IObjectIdentification objectID, global::Quamero.Data.IHO.Model.IFeatureRecordId recordID) : base(objectID, recordID)
        {

        }

        public Collection(ulong identifier) : base(identifier)
        {

        }

        public CollectionLabel CollectionLabel
        {
            get
            {
                return collectionLabel;
            }
            set
            {
                collectionLabel = value;
            }
        }

        public override void Write(BinaryWriter w)
        {
            // Base fields come first, and Read consumes them in the same order, so the label
            // always follows them.
            base.Write(w);
            w.Write((int)collectionLabel);
        }

        public override void Read(BinaryReader r)
        {
            base.Read(r);
            // Reads the four bytes that Write stored from the int cast.
            CollectionLabel = (CollectionLabel)r.ReadUInt32();
        }
    }
}
