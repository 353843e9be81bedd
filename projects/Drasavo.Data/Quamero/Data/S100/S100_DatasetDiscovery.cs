/*
 * Holds the discovery metadata of one S-100 dataset plus its update records, and serialises them
 * to the binary database. Write and Read must mirror each other field for field. The layout
 * depends on fileVersion, which the caller sets with SetFileVersion before either call and which
 * each nested update inherits. Optional strings go through SafeWriteString and SafeReadString as
 * an int flag followed by the string. Map attaches the database manager and derives CellName,
 * which DatasetName, ToString and the IsOnBoard file lookup build on.
 */
using System.IO;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using System.Linq;
using Quamero.Data.S100.S100;
using Drasavo.Data.ENC;
using PureHDF;
using Quamero.Data.S100.Common;
using System.Data.Common;
using Drasavo.Data.Query;
using System.Globalization;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100.S128;

namespace Quamero.Data.S100
{
    public class S100_DatasetDiscovery : IDBItem, IDataSetDiscovery, IS100Product
    {
        /// <summary>
        /// Set through SetFileVersion. When above 1, a version int heads the record, and on Read
        /// that stored value replaces this one.
        /// </summary>
        private int fileVersion;
        private const int V3_StringCopyrightVersion = 3;
        private const string CopyrightUnknown = "Copyright unknown";
        private const string NoKnownCopyright = "No known copyright";

        #region S100 Data Discovery 2.0

        public string FileName { get; set; }
        public string Description { get; set; }
        public string ID { get; set; }
        public bool CompressionFlag { get; set; }
        public bool DataProtection { get; set; }
        public string ProtectionScheme { get; set; }
        public string DigitalSignatureReference { get; set; }
        public List<S100_DigitalSignature> DigitalSignatureValues { get; set; }
        public string Copyright { get; set; }
        public string Classification { get; set; }
        public string Purpose { get; set; }
        public bool NotForNavigation { get; set; }
        public string SpecificUsage { get; set; }
        public int EditionNumber { get; set; }
        public int UpdateNumber { get; set; }
        public DateTime UpdateApplicationDate { get; set; }
        public DateTime IssueDate { get; set; }
        public string ProducerCode { get; set; }
        public string EncodingFormat { get; set; }
        public string Comment { get; set; }
        public string ReferenceID { get; set; }
        public string DataReplacement { get; set; }
        public S100_Extent BoundingBox { get; set; }
        public S100_TemporalExtent TemporalExtent { get; set; }
        public S100_ProductSpecification ProductSpecification { get; set; }
        public S100_DataCoverage DataCoverage { get; set; }
        /// <summary>
        /// Keyed by update number. Read rebuilds the keys from each nested record's UpdateNumber,
        /// not from the key stored in the file.
        /// </summary>
        public Dictionary<int, S100_DatasetDiscovery> Updates = new Dictionary<int, S100_DatasetDiscovery>();
        public string NavigationPurpose { get; set; }

        #endregion S100 Data Discovery 2.0

        public string FilePath { get; set; }


        /// <summary>
        /// Uses the optimum scale, or when it is zero the integer mean of minimum and maximum; for
        /// example, min 22000 and max 90000 give 56000. DataCoverage must be set, or this throws.
        /// </summary>
        public UsageBand UsageBand
        {
            get
            {
                return UsageBandInfo.FromScale(DataCoverage.OptimumDisplayScale != 0 ? DataCoverage.OptimumDisplayScale : (DataCoverage.MinimumDisplayScale + DataCoverage.MaximumDisplayScale) / 2);
            }
        }

        public string ProductName => ProductSpecification?.Name;
        public object CheckListItem { get; set; }
        public List<int> ScaleBandsCache { get; set; }

        /// <summary>
        /// Falls back to the specification name when no identifier is set; ProductSpecification
        /// must not be null.
        /// </summary>
        public string ProductTypeString
        {
            get
            {
                if (ProductSpecification.ProductIdentifier == null)
                    return ProductSpecification.Name;
                return ProductSpecification.ProductIdentifier;
            }
        }

        /// <summary>
        /// Pre-allocates the nested parts so a fresh instance writes them as present; DataCoverage
        /// stays null and is written with flag 0.
        /// </summary>
        public S100_DatasetDiscovery()
        {
            this.TemporalExtent = new S100_TemporalExtent();
            this.ProductSpecification = new S100_ProductSpecification();
            this.DigitalSignatureValues = new List<S100_DigitalSignature>();
            this.BoundingBox = new S100_Extent();
        }

        public virtual void Write(BinaryWriter w)
        {
            // Version-1 records carry no version header; Read applies the same test, so both sides
            // must be set to the same version first.
            if (fileVersion > 1)
                w.Write(this.fileVersion);
            // Written without a presence flag, so FileName (like Purpose below) must be non-null
            // or BinaryWriter throws.
            w.Write(this.FileName);
            string filePath = this.FilePath;
            this.SafeWriteString(filePath, w);
            w.Write(this.CompressionFlag);
            w.Write(this.DataProtection);
            this.SafeWriteString(this.ProtectionScheme, w);
            // A null reference is written as an empty string, so it reads back as "" rather than
            // null.
            w.Write((this.DigitalSignatureReference != null) ? this.DigitalSignatureReference : "");
            if (this.DigitalSignatureValues != null)
            {
                w.Write(this.DigitalSignatureValues.Count);
                foreach (S100_DigitalSignature s100_DigitalSignature in this.DigitalSignatureValues)
                {
                    s100_DigitalSignature.Write(w);
                }
            }
            else
            {
                w.Write(0);
            }
            if (fileVersion < V3_StringCopyrightVersion)
            {
                var isUnknown = Copyright == CopyrightUnknown;
                w.Write(isUnknown);
            }
            else
                this.SafeWriteString(Copyright, w);
            w.Write(this.Purpose);
            w.Write(this.NotForNavigation);
            w.Write(this.EditionNumber);
            w.Write(this.UpdateNumber);
            // Dates travel as invariant-culture text in the general format, so fractions of a
            // second and the DateTime kind are not kept.
            w.Write(this.UpdateApplicationDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            w.Write(this.IssueDate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            this.SafeWriteString(this.ProducerCode, w);
            this.SafeWriteString(this.EncodingFormat, w);
            this.SafeWriteString(this.Comment, w);
            this.SafeWriteString(this.ReferenceID, w);
            this.SafeWriteString(this.DataReplacement, w);
            this.SafeWriteString(this.NavigationPurpose, w);
            if (this.BoundingBox != null)
            {
                w.Write(1);
                this.BoundingBox.Write(w);
            }
            else
            {
                w.Write(0);
            }
            if (this.TemporalExtent != null)
            {
                w.Write(1);
                this.TemporalExtent.Write(w);
            }
            else
            {
                w.Write(0);
            }
            if (this.ProductSpecification != null)
            {
                w.Write(1);
                this.ProductSpecification.Write(w);
            }
            else
            {
                w.Write(0);
            }
            if (this.DataCoverage != null)
            {
                w.Write(1);
                this.DataCoverage.Write(w);
            }
            else
            {
                w.Write(0);
            }
            // Each update is stamped with this record's version before writing, so nested records
            // share the parent's layout.
            w.Write(this.Updates.Count);
            foreach (var key in this.Updates.Keys)
            {
                w.Write(key);
                this.Updates[key].SetFileVersion(this.fileVersion);
                this.Updates[key].Write(w);
            }
        }

        public virtual void Read(BinaryReader r)
        {
            // A caller that set a version above 1 gets it replaced by the stored one. With version
            // 1 or unset, no header is expected.
            if (fileVersion > 1)
                fileVersion = r.ReadInt32();
            this.FileName = r.ReadString();
            this.FilePath = this.SafeReadString(r);
             this.CompressionFlag = r.ReadBoolean();
            this.DataProtection = r.ReadBoolean();
            this.ProtectionScheme = this.SafeReadString(r);
            string digitalSignatureReference = r.ReadString();
            this.DigitalSignatureReference = ((digitalSignatureReference != null) ? digitalSignatureReference : "");
            // A count of zero leaves the current list as it is, which is the empty list from the
            // constructor on a fresh instance.
            int signatureCount = r.ReadInt32();
            if (signatureCount > 0)
            {
                this.DigitalSignatureValues = new List<S100_DigitalSignature>();
                for (int i = 0; i < signatureCount; i++)
                {
                    S100_DigitalSignature s100_DigitalSignature = new S100_DigitalSignature();
                    this.DigitalSignatureValues.Add(s100_DigitalSignature);
                    s100_DigitalSignature.Read(r);
                }
            }
            if (fileVersion < V3_StringCopyrightVersion)
            {
                bool unknown = r.ReadBoolean();
                Copyright = unknown ? CopyrightUnknown : NoKnownCopyright; 
            }
            else
                this.Copyright = this.SafeReadString(r);
            this.Purpose = r.ReadString();
            this.NotForNavigation = r.ReadBoolean();
            this.EditionNumber = r.ReadInt32();
            this.UpdateNumber = r.ReadInt32();
            this.UpdateApplicationDate = System.DateTime.Parse(r.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
            this.IssueDate = System.DateTime.Parse(r.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
            this.ProducerCode = this.SafeReadString(r);
            this.EncodingFormat = this.SafeReadString(r);
            this.Comment = this.SafeReadString(r);
            this.ReferenceID = this.SafeReadString(r);
            this.DataReplacement = this.SafeReadString(r);
            this.NavigationPurpose = this.SafeReadString(r);
            // Absent parts keep their constructor defaults; only DataCoverage is left null.
            if (r.ReadInt32() > 0)
            {
                this.BoundingBox = new S100_Extent();
                this.BoundingBox.Read(r);
            }
            if (r.ReadInt32() > 0)
            {
                this.TemporalExtent = new S100_TemporalExtent();
                this.TemporalExtent.Read(r);
            }
            if (r.ReadInt32() > 0)
            {
                this.ProductSpecification = new S100_ProductSpecification();
                this.ProductSpecification.Read(r);
            }
            // Unlike the flags above, any nonzero value counts as present here.
            if (r.ReadInt32() != 0)
            {
                this.DataCoverage = new S100_DataCoverage();
                this.DataCoverage.Read(r);
            }
            int updateCount = r.ReadInt32();
            // Each update is read with the parent's version. The stored key is read and dropped,
            // and updates sharing an UpdateNumber overwrite each other, so the last one wins.
            for (int k = 1; k <= updateCount; k++)
            {
                r.ReadInt32();
                S100_DatasetDiscovery fileDatasetDiscovery = new S100_DatasetDiscovery();
                fileDatasetDiscovery.SetFileVersion(fileVersion);
                fileDatasetDiscovery.Read(r);
                this.Updates[fileDatasetDiscovery.UpdateNumber] = fileDatasetDiscovery;
            }
        }

        /// <summary>
        /// Derives CellName by removing the extension text; Replace removes every occurrence, not
        /// only the trailing one. A file name without an extension is the cell name.
        /// </summary>
        public virtual void Map(S100_DatabaseManager s100_DatabaseManager)
        {
            this.S100_DatabaseManager = s100_DatabaseManager;
            var name = Path.GetExtension(FileName);
            // For example, FileName "data/XY001.h5" gives extension ".h5", file name "XY001.h5"
            // and CellName "XY001".
            CellName = string.IsNullOrEmpty(name) ? Path.GetFileName(FileName) : Path.GetFileName(FileName).Replace(name, string.Empty);
        }

        public string CellName { get; set; }

        public string DatasetName => CellName;

        public S100_DatabaseManager S100_DatabaseManager { get; private set; }

        public System.Action OnUpdate { get; set; }
        public void DoUpdate() { OnUpdate?.Invoke(); }

        /// <summary>
        /// Relies on Map having set the manager; without it the path is null and File.Exists
        /// returns false. The setter ignores its value.
        /// </summary>
        public virtual bool IsOnBoard
        {
            get
            {
                return File.Exists(S100_DatabaseManager?.GetBaseFilePath(this));
            }
            set
            {
                // nothing
            }
        }

        public void SetFileVersion(int fileVersion) { this.fileVersion = fileVersion; }

        public override string ToString() { return ProductTypeString + " " + CellName; }

        /// <summary>
        /// Counterpart of SafeWriteString: an int flag, then the string only when the flag is
        /// nonzero; otherwise null.
        /// </summary>
        private string SafeReadString(BinaryReader r)
        {
            string result = null;
            if (r.ReadInt32() != 0)
                result = r.ReadString();
            return result;
        }

        private void SafeWriteString(string str, BinaryWriter w)
        {
            if (str != null)
            {
                w.Write(1);
                w.Write(str);
            }
            else
                w.Write(0);
        }
    }
}
