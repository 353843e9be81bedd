/*
 * Holds binary records for S-100 support file metadata: a file entry with its digital signatures
 * and an optional specification name and version. Each Read mirrors its Write field for field.
 * Integer flags mark whether the resource purpose and specification are present, and a count comes
 * before the signatures.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quamero.Data.S100
{
    /// <summary>
    /// ProductKey, DataTypeDescription and SupportResource are neither read nor written, so they
    /// come back unset after a Read.
    /// </summary>
    public class S100_SupportFile : IDBItem
    {
        public string ProductKey;
        public string FileName;
        public string RevisionStatus;
        public string EditionNumber;
        public DateTime IssueDate;
        public string DataType;
        public bool CompressionFlag;
        public string DigitalSignatureReference;
        public string ResourcePurpose;

        public List<S100_DigitalSignature> DigitalSignatureValue;
        public S100_SupportFileSpecification SupportFileSpecification;
        public string DataTypeDescription;
        public string SupportResource;

        public S100_SupportFile()
        {
            DigitalSignatureValue = new();
            SupportFileSpecification = new();
        }

        /// <summary>
        /// Fields must be read in exactly the order Write emits them. IssueDate is stored as
        /// invariant-culture text, so parsing does not depend on the machine's locale.
        /// </summary>
        public void Read(BinaryReader r)
        {
            this.FileName = r.ReadString();
            this.RevisionStatus = r.ReadString();
            this.EditionNumber = r.ReadString();
            this.IssueDate = DateTime.Parse(r.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
            this.DataType = r.ReadString();
            this.CompressionFlag = r.ReadBoolean();
            this.DigitalSignatureReference = r.ReadString();
            // Any non-zero value counts as present, although Write only emits 1.
            bool hasReso = (r.ReadInt32() != 0);
            if (hasReso)
                this.ResourcePurpose = r.ReadString();
            int valueCount = r.ReadInt32();
            for (int i = 0; i < valueCount; i++)
            {
                if (DigitalSignatureValue == null)
                    DigitalSignatureValue = new ();
                var ds = new S100_DigitalSignature();
                ds.Read(r);
                DigitalSignatureValue.Add(ds);
            }
            // When the flag is 0, the specification object created by the constructor stays in
            // place rather than becoming null.
            bool hasspec = (r.ReadInt32() != 0);
            if(hasspec)
            {
                this.SupportFileSpecification = new();
                this.SupportFileSpecification.Read(r);
            }
        }

        /// <summary>
        /// BinaryWriter.Write(string) throws ArgumentNullException on null. FileName,
        /// RevisionStatus, EditionNumber, DataType and DigitalSignatureReference must therefore be
        /// set before writing.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(this.FileName);
            w.Write(this.RevisionStatus);
            w.Write(this.EditionNumber);
            // The default invariant format has no fractional seconds, so the round trip keeps the
            // date only to whole seconds.
            w.Write(this.IssueDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            w.Write(this.DataType);
            w.Write(this.CompressionFlag);
            w.Write(this.DigitalSignatureReference);
            if (this.ResourcePurpose != null)
            {
                w.Write(1);
                w.Write(this.ResourcePurpose);
            }
            else
                w.Write(0);

            if (this.DigitalSignatureValue == null)
                w.Write(0);
            else
            {
                w.Write(this.DigitalSignatureValue.Count);
                foreach (var ds in this.DigitalSignatureValue)
                    ds.Write(w);
            }
            if(this.SupportFileSpecification == null)
                w.Write(0);
            else
            {
                w.Write(1);
                this.SupportFileSpecification.Write(w);
            }
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate() => OnUpdate?.Invoke();
    }

    /// <summary>
    /// Written as Name then Version. Both must be non-null when writing, since BinaryWriter rejects
    /// null strings.
    /// </summary>
    public class S100_SupportFileSpecification : IDBItem
    {
        public string Name;
        public string Version;

        public void Read(BinaryReader r)
        {
            this.Name = r.ReadString();
            this.Version = r.ReadString();
        }

        public void Write(BinaryWriter w)
        {
            w.Write(this.Name);
            w.Write(this.Version);
        }

        public Action OnUpdate { get; set; }

        public void DoUpdate() => OnUpdate?.Invoke();
    }

}
