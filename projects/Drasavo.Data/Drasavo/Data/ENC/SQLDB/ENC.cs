/*
 * Describes one chart cell as a change-tracking record, holding its editions, dates, corner
 * coordinates, file references, permit and SENC compile state. The Product constructor copies a
 * catalogue entry, takes an id from a process-wide counter and can build the cell's file
 * references straight away. The short constructor sets only the folder, id and product. IsOnBoard,
 * IsCompiledToSENC and OnBoardStatus are worked out on each read from the file system, the
 * LookUpSencIndex delegate, the permit and the product. Permit-backed members read through Permit,
 * so it must be set before they are read, either directly or through the PermitString setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.DB;
using Drasavo.IO.Spatial;
using Drasavo.Data.ENC;
using Drasavo.IO.SHP;


namespace Drasavo.Data.ENC.SQLDB
{
    public class ENC : ChangeTrackingRecord, IS57ENC, global::Quamero.Data.IHO.Model.IDataSetDiscovery, IENCPermit
    {
        // P O C O ---------------------------------------------------
        string sencFolder;
        /// <summary>
        /// Shared by every instance; each constructor takes the current value and then increments
        /// it, so ids follow creation order until the ID setter replaces one.
        /// </summary>
        static long nextID=0;
        IENCProduct productType;
        string cellName;
        string dataServer;
        string baseCellFileReference;
        int? edition;
        DateTime? issueDate;
        int? onBoardEdition;
        DateTime? onBoardIssueDate;
        DateTime? lastUpdateDate;
        int? lastUpdateNumber;
        string title;
        byte[] geom;
        GBounds bounds;
        long id;
        string baseCellLocation;
        int? baseCellUpdateNumber;
        int? compiledToSenc;
        /// <summary>
        /// Backs S63Code; writing this public field directly skips the change notification that the
        /// property setter raises.
        /// </summary>
        public int? s63Code;
        int? lastUpdateNumberApplied;
        /// <summary>
        /// Created lazily by the FileReferences getter; AddFileReferences and Add append to it
        /// directly.
        /// </summary>
        public List<IENCFileReference> fileReferences;

        
        /// <summary>
        /// Maps a cell name to the id held in the SENC index; GetIsCompiledToSenc counts the cell
        /// as compiled only when that id equals this record's ID.
        /// </summary>
        public LookUpDelegate LookUpSencIndex { get; set; }

        public ENC(Product p, string sencFolder, string s57Folder, IENCProduct productType,  bool isFileOnlyDB =false)
        {
            this.productType = productType;

            // Keeps the first eight characters, so "GB5X01SW.000" becomes "GB5X01SW"; a shorter
            // name throws ArgumentOutOfRangeException.
            this.CellName = p.CellName.Substring(0, 8); ;
            // Edition and on-board edition start equal, as do the two issue dates, so a new record
            // shows no edition mismatch in OnBoardStatus.
            this.OnBoardEdition = this.Edition = p.BaseCellEdition;
            this.sencFolder = sencFolder;
            this.OnBoardIssueDate = this.IssueDate = p.BaseCellIssueDate;
            this.LastUpdateDate = p.LatestUpdateIssueDate;
            this.LastUpdateNumber = p.LatestUpdateNumber;
            // The usage band is the third character of the cell name, so "GB5X01SW" gives 5; a
            // non-digit in that position throws FormatException.
            var usageBand = p.CellName.Substring(2, 1);
            this.UsageBand = Convert.ToInt32(usageBand);
            this.TopLeft = p.TopLeft;
            this.BottomRight = p.BottomRight;

            this.BaseCellLocation = p.BaseCellLocation;
            this.BaseCellUpdateNumber = p.BaseCellUpdateNumber;
            this.PreviousEditionLatestUpdateNuber = p.PreviousEditionLatestUpdateNuber;
            this.IsCompressed = p.IsCompressed;
            this.IsEncrypted = p.IsEncrypted;
            this.FileSize = p.FileSizeKb;

            this.id = nextID++;

            if (isFileOnlyDB)
            {
                // Reading FileReferences creates the empty list that AddFileReferences appends to;
                // without this read the field is still null and the append throws.
                var createdReferences = this.FileReferences;
                this.AddFileReferences(s57Folder);
                // This only sets CompiledToSENC to 1; the getter still requires a matching SENC
                // index entry and the .jeix file.
                this.IsCompiledToSENC = true;
            }

          }

        /// <summary>
        /// Adds one reference per file, from the base .000 up to LastUpdateNumber, so
        /// LastUpdateNumber 2 gives .000, .001 and .002. It needs Product and the fileReferences
        /// list to exist. Unlike Add, it neither skips references already present nor sets each
        /// reference's ENC, so calling it twice doubles the list.
        /// </summary>
        public void AddFileReferences(string s57Folder)
        {
            string fileReference_ = string.Empty;
            // When LastUpdateNumber is null the comparison is false and no reference is added.
            for (int k = 0; k <= this.LastUpdateNumber; k++)
            {
                if (this.Product.Name == ProductTypeEnum.NOAA.ToString())
                {
                    // NOAA cells sit directly under ENC_ROOT and the cell name. Other cells use
                    // ENC_ROOT, then the first two letters, then the cell name, then the edition,
                    // for example ENC_ROOT/GB/GB5X01SW/3.
                    fileReference_ = System.IO.Path.Combine(s57Folder, Constants.ENCRoot, this.CellName);
                }
                else
                {
                    fileReference_ = System.IO.Path.Combine(s57Folder, Constants.ENCRoot, this.CellName.Substring(0, 2), this.CellName, Convert.ToString(this.Edition));
                }
                ENCFileReference reference=new ENCFileReference();
                reference.CellName = this.CellName;
                reference.ProductType = this.Product;
                // The update number is zero-padded to three digits, so k = 7 gives "GB5X01SW.007".
                reference.FileName = string.Format("{0}.{1}", this.CellName, k.ToString().PadLeft(3, '0'));
                reference.FilePath = System.IO.Path.Combine(fileReference_, reference.FileName);
                this.fileReferences.Add(reference);
            }
        }

        /// <summary>
        /// Leaves the cell name, dates and coordinates unset. It sets the compile flag to 1, which
        /// IsCompiledToSENC still checks against the index and the file.
        /// </summary>
        public ENC(string sencFolder, string s57Folder, IENCProduct product)
        {
            this.sencFolder = sencFolder;
            this.id = nextID++;
            this.Product = product;
            this.IsCompiledToSENC=true;
        }
        
        public IENCProduct Product 
        { 
            get 
            {
                return this.productType;
            }
            
            set 
            {
                productType = value;
            }
        }

        public bool IsNewRecord { get;set;}

        IENCFileFinder encFileFinder;
        public IENCFileFinder ENCFileFinder { get =>encFileFinder; set =>encFileFinder=value; }

        public string CellName
        {
            get
            {
                return this.cellName;
            }

            set
            {
                this.cellName = value;
                this.NotifyPropertyChanged("CellName");
            }
        }

        public string DataServer
        {
            get
            {
                return this.dataServer;
            }

            set
            {
                this.dataServer = value;
                this.NotifyPropertyChanged("DataServer");
            }
        }

        /// <summary>
        /// Returns the stored path when it is not blank. Otherwise, when a file finder is set, it
        /// returns the BaseFilePath of the finder's latest cell for this ID; with no finder it
        /// returns the blank or null stored value. With ENCSubset as the finder, an ID it holds no
        /// cell for throws KeyNotFoundException.
        /// </summary>
        public string BaseCellFileReference
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.baseCellFileReference)==false)
                {
                    return this.baseCellFileReference;
                }
                else
                {
                    if (encFileFinder == null) return this.baseCellFileReference;
                    var latestFileReference = encFileFinder.FindLatest(this.ID);
                    return latestFileReference.BaseFilePath;
                }
            }
            

            set
            {
                this.baseCellFileReference = value;
                this.NotifyPropertyChanged("BaseCellFileReference");
            }
        }

        public int? Edition
        {
            get
            {
                return this.edition;
            }

            set
            {
                this.edition = value;
                this.NotifyPropertyChanged("Edition");
            }
        }

        public DateTime? IssueDate
        {
            get
            {
                return this.issueDate;
            }

            set
            {
                this.issueDate = value;
                this.NotifyPropertyChanged("IssueDate");
            }
        }

        public int? OnBoardEdition
        {
            get
            {
                return this.onBoardEdition;
            }

            set
            {
                this.onBoardEdition = value;
                this.NotifyPropertyChanged("OnBoardEdition");
            }
        }

        public DateTime? OnBoardIssueDate
        {
            get
            {
                return this.onBoardIssueDate;
            }

            set
            {
                this.onBoardIssueDate = value;
                this.NotifyPropertyChanged("OnBoardIssueDate");
            }
        }

        public DateTime? LastUpdateDate
        {
            get
            {
                return this.lastUpdateDate;
            }

            set
            {
                this.lastUpdateDate = value;
                this.NotifyPropertyChanged("LastUpdateDate");
            }
        }

        public int? LastUpdateNumber
        {
            get
            {
                return this.lastUpdateNumber;
            }

            set
            {
                this.lastUpdateNumber = value;
                this.NotifyPropertyChanged("LastUpdateNumber");
            }
        }

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.NotifyPropertyChanged("Title");
            }
        }

        public int? UsageBand
        {
            get;set;
            
            
        }
        //(x,y) = (long lat)

        public GPoint TopLeft
        {
            // Returns (WLong, NLat) only when both are set; otherwise it returns a default GPoint.
            get
            {
                if ((this.NLat.HasValue) && (this.WLong.HasValue))
                {
                    return new GPoint((float)WLong.Value, (float)NLat.Value);
                }
                else
                    return new GPoint();
            }

            // Writes through to WLong and NLat as floats; those auto-properties raise no change
            // notification of their own.
            set
            {
                this.WLong = (float)value.x;
                this.NLat = (float)value.y;
                this.NotifyPropertyChanged("TopLeft"); ;
            }
        }

        /// <summary>
        /// Follows the same scheme as TopLeft for the south-east corner, stored in ELong and SLat.
        /// </summary>
        public GPoint BottomRight
        {
            get
            {
                if ((this.ELong.HasValue) && (this.SLat.HasValue))
                {
                    return new GPoint((float)ELong.Value, (float)SLat.Value);
                }
                else
                    return new GPoint();
            }

            set
            {
                this.ELong = (float)value.x;
                this.SLat = (float)value.y;
                this.NotifyPropertyChanged("BottomRight");
            }
        }


        public float? NLat { get; set; }

        public float? SLat { get; set; }

        public float? ELong { get; set; }

        public float? WLong { get; set; }

        public byte[] Geom
        {
            get
            {
                return this.geom;
            }

            set
            {
                this.geom = value;
                this.NotifyPropertyChanged("Geom");
            }
        }

        /// <summary>
        /// Rebuilt from the two corner points on every read, so a missing corner yields the default
        /// point's coordinates rather than an error.
        /// </summary>
        public GBounds Bounds
        {
            get
            {
                this.bounds.top = this.TopLeft.y;
                this.bounds.left = this.TopLeft.x;
                this.bounds.bottom = this.BottomRight.y;
                this.bounds.right = this.BottomRight.x;
                return this.bounds;
            }
        }

        public object CheckListItem { get; set; }

        public int? IssuingAuthority { get; set; }

        public IENCPermit Permit { get; set;}= null;

        /// <summary>
        /// True only when a permit exists and its permit string is neither null nor empty.
        /// </summary>
        public bool HasPermit
        {
            get
            {
                return this.Permit != null && !string.IsNullOrEmpty(this.Permit.PermitString);
            }
        }

  

        /// <summary>
        /// Requires a file at FileName; a null or missing path counts as absent. Product IDs 0, 2,
        /// 4 and 5 also need HasPermit, while any other ID, such as PRIMAR's 1, needs only the
        /// file.
        /// </summary>
        public bool IsOnBoard 
        {
            get
            {
                var fileExist =  System.IO.File.Exists(this.FileName);
   
                var status = false;
                var pt = this.Product.ID;

                switch (pt)
                {
                    case 0:
                    case 2:
                    case 4:
                    case 5:
                        status=fileExist && this.HasPermit;
                        break;
                    default:
                        status = fileExist;
                        break;
                }
                return status;
            }
        }

        public string ProductName 
        {
            get
            {
                return this.productType.Name;
            }
        }

        public long ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// The getter recomputes through GetIsCompiledToSenc, but the setter only stores 1 or 0 in
        /// CompiledToSENC. Setting true therefore does not make the getter return true.
        /// </summary>
        public bool IsCompiledToSENC 
        {
            get
            {
                return this.GetIsCompiledToSenc();
            }
            set
            {
                this.CompiledToSENC = value ? 1 : 0;
                this.NotifyPropertyChanged("IsCompiledToSENC");
            }
        }

        /// <summary>
        /// True only when all three conditions hold: LookUpSencIndex returns this ID for the cell
        /// name, CompiledToSENC is 1, and the cell's .jeix file exists in the SENC folder. For
        /// example, a lookup returning 42 for ID 42, with the flag at 1 and the file present, gives
        /// true. With no delegate set, the result is always false.
        /// </summary>
        public bool GetIsCompiledToSenc()
        { 
            string fileReference_ = System.IO.Path.Combine(this.sencFolder, this.CellName + ".jeix"); ;
            

            var isInSencIndex = false;
            if (this.LookUpSencIndex != null)
            {
                var id=this.LookUpSencIndex(this.CellName);
                isInSencIndex = id == this.ID;
            }
            
            if (isInSencIndex)
            {
                if (this.CompiledToSENC == 1)
                {
                    {
                        return System.IO.File.Exists(fileReference_);
                    }
                }
            }

            return false;
        }

        public string BaseCellLocation 
        {
            get
            {
                return this.baseCellLocation;
            }

            set
            {
                this.baseCellLocation = value;
                this.NotifyPropertyChanged("BaseCellLocation");
            }
        }

        public int? BaseCellUpdateNumber
        {
            get
            {
                return this.baseCellUpdateNumber;
            }

            set
            {
                this.baseCellUpdateNumber = value;
                this.NotifyPropertyChanged("BaseCellUpdateNumber");
            }
        }

        public string CancelledCellReplacements 
        {
            get;set;
        }

        /// <summary>
        /// 1 means compiled; 0, null or any other value counts as not compiled in
        /// GetIsCompiledToSenc.
        /// </summary>
        public int? CompiledToSENC 
        { 
            get
            {
               return this.compiledToSenc;

            }

            set
            {
               this.compiledToSenc = value;
               this.NotifyPropertyChanged("CompiledToSENC");
            }
        
        }

        public int? ServiceLevel
        {
            get;set;
        
        }

        public string S63Status
        {
            get;set;
        }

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

        public string ProducerCode
        {
            get;set;
        }

        public int? PreviousEditionLatestUpdateNuber
        {
            get;set;
        }

        public int? LastUpdateNumberApplied
        {
            get
            {
                return this.lastUpdateNumberApplied;

            }

            set
            {
                this.lastUpdateNumberApplied = value;
                this.NotifyPropertyChanged("LastUpdateNumberApplied");
            }
        }

        public DateTime? LastUpate
        {
            get;set;
        }

        public bool? IsEncrypted
        {
            get;set;
        }

        public bool?IsCompressed
        {
            get;set;
        }

        /// <summary>
        /// Never returns null, because the list is created on first read.
        /// </summary>
        public IEnumerable<IENCFileReference> FileReferences
        {
            get 
            {
                if(this.fileReferences==null)
                {
                    this.fileReferences = new List<IENCFileReference>();
                }

                return this.fileReferences;
            }

   
        }

        public long? FileSize { get; set; }
        public string FileName { get; set; }

        public S63ErrorCode FileLoadStatus
        {
            get;set;
        }

        /// <summary>
        /// Appends only when the list does not already contain the reference by its Equals, but
        /// sets reference.ENC to this record in either case.
        /// </summary>
        public void Add(IENCFileReference reference)
        {
            if (this.FileReferences.Contains(reference)==false)
            {
                this.fileReferences.Add(reference);
            }
            reference.ENC = this;
        }


        /// <summary>
        /// ExpiryDate, LastUpdate, IsExpiringWithin30Days and IsExpired all read through Permit and
        /// throw NullReferenceException when it is null.
        /// </summary>
        public DateTime? ExpiryDate
        {
            get
            {
                return this.Permit.ExpiryDate;
            }

            set
            {
                this.Permit.ExpiryDate = value;
            }

        }
        public DateTime? LastUpdate
        {
            get
            {
                return this.Permit.LastUpdate;
            }

            set
            {
                this.Permit.LastUpdate = value;
            }

        }

        /// <summary>
        /// The getter needs an existing permit. The setter writes into an existing permit, or wraps
        /// a new core permit built from the string.
        /// </summary>
        public string PermitString
        {
            get
            {
                return this.Permit.PermitString;
            }

            set
            {
                if (this.Permit != null) this.Permit.PermitString = value;
                else this.Permit=new ENCPermit(new Drasavo.Data.ENC.ENCPermit(value));
                this.NotifyPropertyChanged("PermitString");
            }

        }

        public bool IsExpiringWithin30Days
        {
            get
            {
                return this.Permit.IsExpiringWithin30Days;
            }

        }

        public bool IsExpired
        {
            get
            {
                return this.Permit.IsExpired;
            }
        }

        IS57ENC IENCPermit.ENC => this;

        /// <summary>
        /// Checks run in order. A cell that is not on board gives UnKnown. The reference date comes
        /// from the product unless that is the default DateTime, in which case it comes from this
        /// record; if it is over 28 days old the result is NotUpToDate. A differing applied update
        /// number or on-board edition also gives NotUpToDate, and anything else gives UpToDate. For
        /// example, LastUpdateNumber 4 with LastUpdateNumberApplied null counts as a difference.
        /// </summary>
        public int OnBoardStatus
        {
            get
            {

                if (!this.IsOnBoard) return (int)ENCOnBoardStatus.UnKnown;
                DateTime referenceDate_;
                // Reading this property can set ReferenceDate to the default DateTime and raise
                // its change notification. When neither date was ever set, that default plus 28
                // days is long past, so the result is NotUpToDate.
                if (this.ReferenceDate == null)
                {
                    this.ReferenceDate = new DateTime();
                }

                if (this.Product.ReferenceDate == new DateTime())
                {
                    referenceDate_ = this.ReferenceDate.Value;
                }
                else
                {
                    referenceDate_ = this.Product.ReferenceDate;
                }

                if (referenceDate_.AddDays(28) < DateTime.UtcNow)
                {
                    return (int)ENCOnBoardStatus.NotUpToDate;
                }

                if (this.LastUpdateNumber != this.LastUpdateNumberApplied || this.Edition !=this.OnBoardEdition)
                {
                    return (int)ENCOnBoardStatus.NotUpToDate;
                }

                return (int)ENCOnBoardStatus.UpToDate;
            }
        }

        DateTime? referenceDate;
        /// <summary>
        /// Raises the change notification only when the value actually changes.
        /// </summary>
        public DateTime? ReferenceDate { get => referenceDate; set {

                if(this.referenceDate != value)
                {
                    referenceDate = value; this.NotifyPropertyChanged("ReferenceDate");
                }
            }
        }

        public List<Shape> Shapes { get; set; } = null;

    }
}
