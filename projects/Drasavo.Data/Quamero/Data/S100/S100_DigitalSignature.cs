/*
 * Stores one digital signature entry (an identifier, an optional certificate reference and the
 * signature text) and serialises it in a fixed order that Read mirrors.
 */
using System.IO;
using System.IO.Compression;
using System;
using Drasavo.Data.General;
using Quamero.Data.S100.S100;
using Drasavo.Data.ENC;
using PureHDF;
using Quamero.Data.S100.Common;

namespace Quamero.Data.S100
{
    public class S100_DigitalSignature : IDBItem
    {
        public string ID;
        public string CertificateRef;
        public string Signature;

        public void Read(BinaryReader r)
        {
            // ID and Signature carry no presence flag, so both must be non-null when writing. Only
            // CertificateRef is preceded by an int flag, and it stays null when that flag is zero.
            this.ID = r.ReadString();
            if (r.ReadInt32() != 0)
                this.CertificateRef = r.ReadString();
            this.Signature = r.ReadString();
        }

        public void Write(BinaryWriter w)
        {
            w.Write(this.ID);
            if (this.CertificateRef != null)
            {
                w.Write(1);
                w.Write(this.CertificateRef);
            }
            else
                w.Write((int)0);
            w.Write(this.Signature);
        }

        public System.Action OnUpdate { get; set; }
        public void DoUpdate() { OnUpdate?.Invoke(); }
    }
}
