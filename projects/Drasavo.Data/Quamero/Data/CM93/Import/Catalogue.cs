/*
 * Models an exchange-set catalogue. Catalogue bundles one BaseData, a list of SupplementaryData
 * groups and a map of linked files. BaseData holds the set's name, release date, file counts and
 * one BaseEntry per file. SupplementaryData adds masking, highlighting and text, plus entries that
 * extend BaseEntry with a scale range. All types are property bags whose collections start empty,
 * so they can be filled step by step without null checks.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Fields;

namespace Quamero.Data.CM93.Import
{
    public class BaseData // CATALOG.031 -- Product name, reference to CELL record, number of records of various types.
    {
        public string ExchangeSetName { get; set; }
        public DateTime ReleaseDate { get; set; }
        public int NonSupplementaryDataSetFilesCount { get; set; }
        public int StandardDataSetFilesCount { get; set; }
        public int AsciiTextFilesCount { get; set; }
        public int PictureFilesCount { get; set; }
        public int OtherFilesCount { get; set; }
        public int VolumesCount { get; set; }
        /// <summary>
        /// Starts as an empty list so readers can Add entries without checking for null.
        /// </summary>
        public List<BaseEntry> Entries { get; set; } = new List<BaseEntry>();
    }

    public class Catalogue
    {
        public BaseData Base { get; set; } = new BaseData();
        public List<SupplementaryData> SupplementaryData { get; set; } = new List<SupplementaryData>(); //directories
        /// <summary>
        /// Each key maps to an array of linked file names; since arrays are fixed-size, adding a
        /// link means storing a new array.
        /// </summary>
        public Dictionary<string, string[]> LinkedFiles { get; set; } = new Dictionary<string, string[]>(); // additional links to other files.
    }

    public class BaseEntry
    {
        public EntryType EntryType { get; set; }
        public string FileName { get; set; }
        public string Volume { get; set; }
        public uint FileStamp { get; set; }
        public uint BlobAddress { get; set; }
        public uint BlobFileLength { get; set; }
        /// <summary>
        /// Nullable members, such as usage, scale, dates and bounds, let "not given" differ from
        /// zero.
        /// </summary>
        public int? IntendedUsage { get; set; }
        public uint? CompilationScale { get; set; }
        public uint CoverageFileOffset { get; set; }
        public int Edition { get; set; }
        public int UpdateNumber { get; set; }
        public DateTime? UpdateApplicationDate { get; set; }
        public DateTime? IssueDate { get; set; }
        public SourceType SourceType { get; set; }
        public int ProducingAgency { get; set; }
        public int SourceProducingAgency { get; set; }
        public string SourceIdentification { get; set; }
        public DateTime? LastCheckedDate { get; set; }
        public uint DisplayScale { get; set; }
        /// <summary>
        /// The four bounds are public fields rather than properties; null means no value was set.
        /// </summary>
        public double? Slat;
        public double? Wlon;
        public double? Nlat;
        public double? Elon;
    }

    public class SupplementaryData
    {
        /// <summary>
        /// A HashSet, so each masked object class code is kept once and duplicate adds are ignored.
        /// </summary>
        public HashSet<ushort> MaskedObjectClasses { get; set; } = new HashSet<ushort>();
        public ProductSpecification ProductSpecification { get; set; }
        public byte Highlighting { get; set; }
        public byte Masking { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public List<SupplementaryEntry> Entries { get; set; } = new List<SupplementaryEntry>();
    }

    public class SupplementaryEntry : BaseEntry
    {
        /// <summary>
        /// ScaleMin and ScaleMax are the only members this type adds to BaseEntry.
        /// </summary>
        public uint ScaleMin { get; set; }
        public uint ScaleMax { get; set; }
    }

    internal class SupplementaryHeader // SDS_INF.001
    {
        /// <summary>
        /// Internal to the assembly; the two offsets locate the data type and comment text, and
        /// FileCount gives the number of files.
        /// </summary>
        public uint DataTypeOffset { get; set; }
        public uint CommentOffset { get; set; }
        public uint FileCount { get; set; }
    }
}
