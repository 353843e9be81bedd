/*
 * Extends the S100 discovery record with CM93 fields: blob range, file stamp, usage band, scales,
 * source and catalogue data. Read and Write append these after the base record in one fixed order,
 * and the usage and source block is present only for ProductBase entries. Any change must
 * therefore be made in both methods in the same way.
 */
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Import;
using Quamero.Data.S100;
using System;
using System.IO;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93DatasetDiscovery : S100_DatasetDiscovery
    {
        public const uint DDVersion = 1;

        public CM93DatasetDiscovery()
        {
        }

        public uint FileStamp { get; set; }

        public uint BlobSectionOffset { get; set; }

        public uint BlobSectionLength { get; set; }

        private EncryptionScheme encryption;

        /// <summary>
        /// Parsed lazily from ProtectionScheme, falling back to MIP when it cannot be parsed. A
        /// parsed result of None is not kept, so it is parsed again on each read.
        /// </summary>
        public EncryptionScheme Encryption
        {
            get
            {
                if ((encryption == EncryptionScheme.None) && !Enum.TryParse<EncryptionScheme>(ProtectionScheme, out encryption))
                {
                    encryption = EncryptionScheme.MIP;
                }
                return encryption;
            }
        }

        public int IntendedUsage { get; set; }

        public uint CompilationScale { get; set; }

        public SourceType SourceType { get; set; }

        public override void Read(BinaryReader r)
        {
            base.Read(r);
            // The stored value is skipped without being checked.
            r.ReadUInt32();         // version
            EntryType = (EntryType)r.ReadByte();
            Volume = r.ReadString();
            FileStamp = r.ReadUInt32();
            BlobSectionOffset = r.ReadUInt32();
            BlobSectionLength = r.ReadUInt32();

            // The entry type read just above decides whether this block exists, matching Write.
            if (EntryType == EntryType.ProductBase)
            {
                IntendedUsage = r.ReadInt32();
                CompilationScale = r.ReadUInt32();
                SourceType = (SourceType)r.ReadByte();
                SourceProducingAgency = r.ReadString();
                SourceIdentification = r.ReadString();
            }

            LinkedFiles = r.ReadStringArray();
            LastCheckedDate = r.ReadOptionalDateTime();

            DisplayScale = r.ReadUInt32();
            var account = r.ReadString();
            var annex = r.ReadString();
            // Empty strings leave the current catalogue values unchanged; Write stores null as an
            // empty string, so null survives a round trip.
            if (!String.IsNullOrEmpty(account))
            {
                CatalogName = account;
            }

            if (!String.IsNullOrEmpty(annex))
            {
                CatalogPath = annex;
            }

            // CellName is always derived from FileName, with the extension dropped.
            CellName = Path.GetFileNameWithoutExtension(FileName);
        }

        public override void Write(BinaryWriter w)
        {
            base.Write(w);
            w.Write(DDVersion);
            w.Write((byte)EntryType);
            w.Write(Volume);
            w.Write(FileStamp);
            w.Write(BlobSectionOffset);
            w.Write(BlobSectionLength);

            if (EntryType == EntryType.ProductBase)
            {
                w.Write(IntendedUsage);
                w.Write(CompilationScale);
                w.Write((byte)SourceType);

                w.Write(SourceProducingAgency);
                w.Write(SourceIdentification);
            }

            w.WriteStringArray(LinkedFiles);
            w.Write(LastCheckedDate);

            w.Write(DisplayScale);
            w.Write(CatalogName ?? "");
            w.Write(CatalogPath ?? "");
        }

        public override void Map(S100_DatabaseManager s100_DatabaseManager)
        {
            base.Map(s100_DatabaseManager);

            // Strips any extension the base mapping left on the name.
            CellName = (Path.GetFileNameWithoutExtension(CellName));
        }

        public EntryType EntryType { get; set; } = EntryType.ProductBase;

        public string Volume { get; set; } = "";

        public string SourceProducingAgency { get; set; } = "";

        public string SourceIdentification { get; set; } = "";

        public string[] LinkedFiles { get; set; } = Array.Empty<string>();

        public DateTime? LastCheckedDate { get; set; }

        public uint DisplayScale { get; set; }

        public string CatalogName { get; set; }

        public string CatalogPath { get; set; }

        public override bool IsOnBoard { get; set; }
    }
}
