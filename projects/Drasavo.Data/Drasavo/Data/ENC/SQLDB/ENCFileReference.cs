/*
 * Holds the record for one cell file: its cell, product, path, CRC, S-63 code, bounds and corner
 * coordinates. ENC.AddFileReferences fills the cell name, product, file name and path, and ENC.Add
 * links the record back to its ENC. Only FilePath, CRC and S63Code raise change notifications; the
 * other setters do not.
 */
using Drasavo.Data.DB;
using Drasavo.IO.Spatial;
using Drasavo.Data.ENC;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ENCFileReference : ChangeTrackingRecord, IENCFileReference
    {
        public long ID
        {
            get;set;
        }

        public IENCProduct ProductType
        {
            get;set;
        }

        public long? ENCID
        {
            get;set;
        }

        public IS57ENC ENC
        {
            get;set;
        }

        public string DataServer
        {
            get;set;
        }

        public string CellName
        {
            get;set;
        }

        public string Volume
        {
            get;set;
        }

        public string FileName
        {
            get;set;
        }

        string filePath;
        /// <summary>
        /// ENC.AddFileReferences sets this to the cell folder joined with FileName.
        /// </summary>
        public string FilePath
        { get
            {
                return filePath;
            }

            set
            {
                filePath = value;
                this.NotifyPropertyChanged("FilePath");

            }        }

        public string Comment
        {
            get;set;
        }

        public int? CompiledToSENC
        {
            get;set;
        }

        string crc;
        public string CRC
        {
            get
            {
                return this.crc;
            }

            set
            {
                this.crc = value;
                this.NotifyPropertyChanged("CRC");
            }
        }

        /// <summary>
        /// Set independently; it is not derived from the four corner properties below.
        /// </summary>
        public GBounds Bounds
        {
            get;set;
        }

        public long? FileSize
        {
            get;set;
        }

        int? s63Code;
        public int? S63Code
        {
            get
            {
                return this.s63Code;
            }

            set
            {
                this.s63Code = value;
                this.NotifyPropertyChanged("S63Code");
            }
        }


        public bool IsNewRecord
        {
            get;set;
        }

        /// <summary>
        /// The corners start at 0 rather than null, unlike the nullable corners of ENC, which start
        /// unset.
        /// </summary>
        public float? NLat { get; set; } = 0;

        public float? ELong { get; set; } = 0;

        public float? SLat { get; set; } = 0;

        public float? WLong { get; set; } = 0;
    }
}
