/*
 * Decodes a binary catalogue stream into a Catalogue object made of a fixed base header, a run of
 * base directory records and, when the header says so, a set of additional sections. Decode resets
 * Catalogue and then calls DecodeBaseHeader. That call stores the flag and counts that
 * DecodeBaseDirectoryRecords and DecodeAdditionalSections read later, so the header must always be
 * read first. Problems that don't stop reading go into DecodeErrors, and caught exception messages
 * are added there too. A decode counts as successful only when that list is empty. IsCatalogue
 * runs just the header step on a throwaway instance and rewinds the stream afterwards.
 */
using Quamero.Data.CM93.Decoding;
using Quamero.Data.CM93.Import;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quamero.Data.CM93.Decoders
{
    public class CatalogueDecoder
    {
        /// <summary>
        /// Replaced by a fresh instance at the start of each Decode call; the decode methods then
        /// fill it in place.
        /// </summary>
        public Catalogue Catalogue { get; private set; } = new Catalogue();

        public List<string> DecodeErrors { get; private set; } = new List<string>();

        /// <summary>
        /// Marker compared with a 32-bit header field; only an exact match turns on
        /// additionalSections.
        /// </summary>
        private const uint cAdditionalSections = 0xFE5C15FD;
        /// <summary>
        /// Angles are stored as integers scaled by this factor, so dividing converts back, e.g.
        /// 515000000 becomes 51.5.
        /// </summary>
        private const double acuMultiplicationFactor = 10000000D;
        private bool additionalSections;
        private ushort additionalSectionCount;
        private uint baseSectionLength;
        private uint baseFileExpectedCount;
        /// <summary>
        /// Offset into Base.Entries used by DecodeExtendedInfo: extended record i updates Entries[i
        /// + firstDataSetIndex].
        /// </summary>
        private int firstDataSetIndex;

        public CatalogueDecoder()
        {
        }

        /// <summary>
        /// Test the input to see if it <i>may</i> be a catalogue file, based on the fields that the first records in all 
        /// cataloge files must have. Does not guarantee valid decoding.
        /// </summary>
        /// <param name="test"></param>
        /// <returns>True if the data looks like it could be a catalogue. False otherwise.</returns>
        public static bool IsCatalogue(Stream test)
        {
            if (test == null)
            {
                return false;
            }

            // Saved so the finally block rewinds the stream whether the probe passes, fails or
            // throws.
            long start = test.Position;
            try
            {
                // leaveOpen is true, so the caller's stream stays usable after the reader is
                // disposed.
                using (var reader = new BinaryReader(test, Encoding.UTF8, true))
                {
                    // A separate decoder keeps the probe's header fields and errors off any other
                    // instance.
                    CatalogueDecoder d = new CatalogueDecoder();
                    d.DecodeBaseHeader(reader);
                    // Only the header is judged; any of the five single-file counts other than 1
                    // makes this false.
                    return d.DecodeErrors.Count == 0;
                }
            }
            catch 
            {
                // Any read failure, such as running off the end of a short stream, means "not a
                // catalogue".
                return false;
            }
            finally
            {
                test.Position = start;
            }
        }

        public bool Decode(Stream input)
        {
            try
            {
                if (input == null)
                {
                    // Thrown inside the try, so the catch turns it into a DecodeErrors message and
                    // a false result instead of letting it escape.
                    throw new ArgumentNullException(nameof(input));
                }

                Catalogue = new Catalogue();

                using (var reader = new BinaryReader(input, Encoding.UTF8, true))
                {
                    DecodeBaseHeader(reader);
                    DecodeBaseDirectoryRecords(reader);
                    // Stream position is compared with the header's declared length as an absolute
                    // offset, so the catalogue is expected to start at position 0. On a mismatch
                    // decoding stops before the additional sections.
                    if (input.Position != baseSectionLength)
                    {
                        DecodeErrors.Add($"Unexpected base section length of {input.Position} bytes. Cannot continue");
                        return false;
                    }

                    if (additionalSections)
                    {
                        DecodeAdditionalSections(reader);
                    }
                }
            }
            catch (Exception exp)
            {
                // An exception from any step ends decoding; entries added before it stay in
                // Catalogue.
                DecodeErrors.Add(exp.Message);
            }

            return DecodeErrors.Count == 0;
        }

        internal void DecodeBaseHeader(BinaryReader reader)
        {
            var p = Catalogue.Base;
            // Fields are read in fixed order and each read advances the stream, so the order of
            // these lines matches the byte layout.
            p.ExchangeSetName = reader.ReadNullPaddedString(24);
            p.ReleaseDate = reader.ReadCM93Date_2().ToDateTime();
            additionalSections = reader.ReadUInt32() == cAdditionalSections;
            additionalSectionCount = reader.ReadUInt16();
            baseSectionLength = reader.ReadUInt32();
            // 14 bytes are read only to move past them.
            byte[] reserved = reader.ReadBytes(14);
            baseFileExpectedCount = reader.ReadUInt32();
            // Each of the five per-kind file counts must be exactly 1; another value adds an
            // error, but reading continues.
            byte fileCountOfCatalogue = reader.ReadByte(); ErrorCheckCount(fileCountOfCatalogue, "catalogue");
            byte fileCountOfCoverage = reader.ReadByte(); ErrorCheckCount(fileCountOfCoverage, "coverage");
            byte fileCountOfDictionary = reader.ReadByte(); ErrorCheckCount(fileCountOfDictionary, "dictionary");
            byte fileCountOfAreaDescription = reader.ReadByte(); ErrorCheckCount(fileCountOfAreaDescription, "area description");
            byte fileCountOfProductId = reader.ReadByte(); ErrorCheckCount(fileCountOfProductId, "product id");

            firstDataSetIndex = 5;

            p.StandardDataSetFilesCount = (int)reader.ReadUInt32();
            p.AsciiTextFilesCount = (int)reader.ReadUInt32();
            p.PictureFilesCount = (int)reader.ReadUInt32();
            p.OtherFilesCount = (int)reader.ReadUInt32();
            p.VolumesCount = reader.ReadByte();
        }

        internal void DecodeBaseDirectoryRecords(BinaryReader reader)
        {
            // The loop runs once per record count from the header; a stream that ends early makes
            // a read throw, and Decode records that throw.
            for (int i = 0; i < baseFileExpectedCount; i++)
            {
                var baseEntry = new BaseEntry
                {
                    EntryType = (EntryType)reader.ReadByte(),
                };

                // A one-byte length prefix, so base file names take 0 to 255 bytes.
                byte fileNameLength = reader.ReadByte();
                baseEntry.FileName = reader.ReadNullPaddedString(fileNameLength);
                baseEntry.Volume = reader.ReadNullPaddedString(6);
                baseEntry.FileStamp = reader.ReadUInt32();
                baseEntry.BlobAddress = reader.ReadUInt32();
                baseEntry.BlobFileLength = reader.ReadUInt32();

                // Only DataSet entries carry the extra block of bounds, edition and source fields;
                // other entry types end after the blob length.
                if (baseEntry.EntryType == EntryType.DataSet)
                {
                    baseEntry.IntendedUsage = reader.ReadByte();
                    baseEntry.CompilationScale = reader.ReadUInt32();
                    baseEntry.Slat = reader.ReadInt32() / acuMultiplicationFactor;
                    baseEntry.Wlon = reader.ReadInt32() / acuMultiplicationFactor;
                    baseEntry.Nlat = reader.ReadInt32() / acuMultiplicationFactor;
                    baseEntry.Elon = reader.ReadInt32() / acuMultiplicationFactor;
                    baseEntry.CoverageFileOffset = reader.ReadUInt32();
                    baseEntry.Edition = reader.ReadInt16();
                    baseEntry.UpdateNumber = reader.ReadUInt16();
                    // Update date uses ToDateTime while the issue date uses ToOptionalDateTime.
                    baseEntry.UpdateApplicationDate = reader.ReadCM93Date_2().ToDateTime();
                    baseEntry.IssueDate = reader.ReadCM93Date_2().ToOptionalDateTime();
                    baseEntry.SourceType = (Data.SourceType)reader.ReadByte();
                    baseEntry.ProducingAgency = reader.ReadUInt16();
                    baseEntry.SourceProducingAgency = reader.ReadUInt16();
                    baseEntry.SourceIdentification = reader.ReadNullPaddedString(20);
                }
                Catalogue.Base.Entries.Add(baseEntry);
            }
        }

        internal void DecodeAdditionalSections(BinaryReader reader)
        {
            // The section length is not used to seek, so each handler must consume exactly its own
            // section for the next header to line up.
            for (int s = 0; s < additionalSectionCount; s++)
            {
                long pos = reader.BaseStream.Position;
                uint additionalSectionLength = reader.ReadUInt32();
                byte additionalSectionType = reader.ReadByte();
                ushort reserved = reader.ReadUInt16();

                switch (additionalSectionType)
                {
                    case 0:
                        {
                            var (header, sup) = DecodeSupplementaryDataHeader(reader);
                            Catalogue.SupplementaryData.Add(sup);
                            DecodeSupplementaryDirectoryRecords(reader, header, sup);
                            break;
                        }
                    case 1:
                        DecodeLinkSection(reader);
                        break;
                    case 2:
                        DecodeExtendedInfo(reader);
                        break;
                    default:
                        // An unknown type is recorded and the loop goes on reading at the current
                        // position.
                        DecodeErrors.Add($"Unexpected section type: {additionalSectionType} at offset {reader.BaseStream.Position}");
                        break;
                }
            }
        }

        internal (SupplementaryHeader, SupplementaryData) DecodeSupplementaryDataHeader(BinaryReader reader)
        {
            long pos = reader.BaseStream.Position;
            // A second 4-byte length of its own, read after the section header that
            // DecodeAdditionalSections already consumed.
            uint sectionLength = reader.ReadUInt32();
            var supData = new SupplementaryData
            {
                ProductSpecification = (ProductSpecification)reader.ReadByte(),
            };

            // FileCount sets how many records DecodeSupplementaryDirectoryRecords reads next.
            var supHeader = new SupplementaryHeader
            {
                DataTypeOffset = reader.ReadUInt32(),
                CommentOffset = reader.ReadUInt32(),
                FileCount = reader.ReadUInt32()
            };

            supData.Highlighting = reader.ReadByte();
            supData.Masking = reader.ReadByte();

            // A 16-bit count followed by that many 16-bit class codes; zero gives an empty list.
            ushort countOfObjectClassesToBeMasked = reader.ReadUInt16();
            for (int i = 0; i < countOfObjectClassesToBeMasked; i++)
            {
                ushort classCode = reader.ReadUInt16();
                supData.MaskedObjectClasses.Add(classCode);
            }

            // Variable-length null-terminated strings, unlike the fixed-width padded fields
            // elsewhere.
            supData.Description = reader.ReadNullTerminatedString();
            supData.Comment = reader.ReadNullTerminatedString();

            return (supHeader, supData);
        }

        internal void DecodeSupplementaryDirectoryRecords(BinaryReader reader, SupplementaryHeader header, SupplementaryData data)
        {
            for (int i = 0; i < header.FileCount; i++)
            {
                long pos = reader.BaseStream.Position;
                // The record length is read, but every field after it has a fixed width.
                uint recordLength = reader.ReadUInt32();

                var entry = new SupplementaryEntry
                {
                    EntryType = (EntryType)reader.ReadByte(),
                    FileName = reader.ReadNullPaddedString(12),
                    Volume = reader.ReadNullPaddedString(6),
                    FileStamp = reader.ReadUInt32(),
                    BlobAddress = reader.ReadUInt32(),
                    BlobFileLength = reader.ReadUInt32(),
                    IntendedUsage = reader.ReadByte(),
                    CompilationScale = reader.ReadUInt32(),
                    ScaleMin = reader.ReadUInt32(),
                    ScaleMax = reader.ReadUInt32(),
                    Slat = reader.ReadInt32() / acuMultiplicationFactor,
                    Wlon = reader.ReadInt32() / acuMultiplicationFactor,
                    Nlat = reader.ReadInt32() / acuMultiplicationFactor,
                    Elon = reader.ReadInt32() / acuMultiplicationFactor,
                    Edition = reader.ReadInt16(),
                    UpdateNumber = reader.ReadUInt16(),
                    UpdateApplicationDate = reader.ReadCM93Date_2().ToOptionalDateTime(),
                    IssueDate = reader.ReadCM93Date_2().ToOptionalDateTime(),
                    SourceType = (Data.SourceType)reader.ReadByte(),
                    ProducingAgency = reader.ReadUInt16(),
                    SourceProducingAgency = reader.ReadUInt16(),
                    SourceIdentification = reader.ReadNullPaddedString(20),
                };

                data.Entries.Add(entry);
            }
        }

        internal void DecodeLinkSection(BinaryReader reader)
        {
            // Section length, read only to advance the stream.
            reader.ReadUInt32();
            uint linkCount = reader.ReadUInt32();

            for (int i = 0; i < linkCount; i++)
            {
                long pos2 = reader.BaseStream.Position;
				uint linkLength = reader.ReadUInt32();
                string fromName = reader.ReadNullPaddedString(12);
                ushort destLinkCount = reader.ReadUInt16();

                var dests = new List<string>();
                for (int j = 0; j < destLinkCount; j++)
                {
                    string destName = reader.ReadNullPaddedString(12);
                    dests.Add(destName);
                }
                // Assigned through the indexer, so a repeated source name replaces the earlier
                // destination list instead of throwing.
                Catalogue.LinkedFiles[fromName] = dests.ToArray();
            }
        }

        internal void DecodeExtendedInfo(BinaryReader reader)
        {
            uint length = reader.ReadUInt32();
            uint fileCount = reader.ReadUInt32();

            for (int i = 0; i < fileCount; i++)
            {
                long pos2 = reader.BaseStream.Position;
                uint recordLength = reader.ReadUInt32();
                
                // Record 0 updates Entries[5], record 1 updates Entries[6], and so on. Having more
                // records than entries throws ArgumentOutOfRangeException, which Decode catches.
                var entry = Catalogue.Base.Entries[i + firstDataSetIndex];
                // Uses ReadCM93Date here, not the ReadCM93Date_2 form used elsewhere in this
                // class.
                entry.LastCheckedDate = reader.ReadCM93Date().ToOptionalDateTime();
                entry.DisplayScale = reader.ReadUInt32();
            }
        }

        private void ErrorCheckCount(byte testCount, string countName)
        {
            if (testCount != 1)
            {
                DecodeErrors.Add($"Unexpected {countName} file count: {testCount}");
            }
        }
    }
}
