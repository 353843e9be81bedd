/*
 * Declares the contracts of the chart-cell database: records for cells, their files, permits,
 * access logs, import history and products, and the manager that queries and edits them.
 * IENCSQLDBManager extends the finder interfaces and exposes its records as IQueryable sets, so
 * callers can build LINQ filters on them, while plain methods cover catalogue import, permits,
 * import history, deletion and saving. The manager holds an ISencCompiler through SencCompiler and
 * the compiler holds the manager through DBManager, so the two are wired to each other by setting
 * both properties. The compiler takes cells through two queueing methods and reports back through
 * its settable delegate properties. The enums fix the integer codes for product source, active
 * status, access type, on-board status and compiler state.
 */
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.Data.IHO;
using Drasavo.Data.Media;
using Drasavo.Data.S57;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using static Drasavo.Data.ENC.SQLDB.SQLiteDBManager;

namespace Drasavo.Data.ENC.SQLDB
{
    #region Enums
    /// <summary>
    /// Members take implicit values 0 to 4 in the declared order, so Amber is the value of an
    /// uninitialised TrafficLight and Red is 4; reordering the members changes the integer value of
    /// each one that moves.
    /// </summary>
    public enum TrafficLight
    {
        Amber,
        Yellow,
        Green,
        None,
        Red
    }
    /// <summary>
    /// AVCS is 0, which makes it both the value of an uninitialised ProductTypeEnum and the default
    /// product of CellPreferredProductSelector.
    /// </summary>
    public enum ProductTypeEnum
    {
        [EnumDisplayString(DisplayString = "AVCS")]
        AVCS = 0,
        [EnumDisplayString(DisplayString = "NOAA")]
        NOAA = 1,
        [EnumDisplayString(DisplayString = "PRIMAR")]
        PRIMAR = 2,
        [EnumDisplayString(DisplayString = "ARCS")]
        ARCS = 3,
        [EnumDisplayString(DisplayString = "Australia")]
        AUS = 4,
        [EnumDisplayString(DisplayString = "New Zealand")]
        NZ = 5,
        [EnumDisplayString(DisplayString = "Undefined")]
        UNDEFINED = 6,
        /// <summary>
        /// AIO is 7 here but 8 in UsageBand, so a value cannot be carried between the two enums by
        /// casting the number.
        /// </summary>
        [EnumDisplayString(DisplayString = "AIO")]
        AIO = 7,
        /// <summary>
        /// None (8) and UNDEFINED (6) are separate values, so code testing for a missing product
        /// must decide which one it checks for.
        /// </summary>
        [EnumDisplayString(DisplayString = "None")]
        None = 8,
        // Compiled chart folders synchronised between stations (QuameroSync.SetProductType)
        [EnumDisplayString(DisplayString = "ENC SENC")]
        ENCSENC = 9,
        [EnumDisplayString(DisplayString = "ENC JENC")]
        ENCJENC = 10,
        // Plain IHO S-57 cells, the product the plan validator prefers (PlanValidator.FindVoyageENC)
        [EnumDisplayString(DisplayString = "IHO S-57")]
        IHO_S57 = 11
    }

    /// <summary>
    /// Value 2 is not a member, so a stored 2 casts to an unnamed ActiveStatus that equals none of
    /// Active, Deleted or Paused.
    /// </summary>
    public enum ActiveStatus
    {
        Active = 0,
        Deleted = 1,
        Paused = 3
    }

    /// <summary>
    /// UnDefined is 0 and the default; LogENCAccess takes this enum while IENCAccessLog.AccessType
    /// is an int, so moving a value between them needs a cast.
    /// </summary>
    public enum ENCAccessType
    {
        UnDefined = 0,
        PAYS = 1,
        Read = 2,
        Legal = 3,
        Illegal = 4
    }

    /// <summary>
    /// UnKnown is the zero member shown as Not OnBoard, so an uninitialised status is displayed as
    /// not on board rather than as unknown.
    /// </summary>
    public enum ENCOnBoardStatus
    {
        [EnumDisplayString(DisplayString = "Not OnBoard")]
        UnKnown = 0,
        [EnumDisplayString(DisplayString = "Up to date")]
        UpToDate = 1,
        [EnumDisplayString(DisplayString = "Not Up to date")]
        NotUpToDate = 2
    }
    /// <summary>
    /// Idle is 0 and the default; ISencCompiler.State is get-only, so callers can read the state
    /// through the interface but not change it.
    /// </summary>
    public enum CompilerState
    {
        Idle,
        Running,
        Compiling,
        ShuttingDown
    }
    #endregion

    #region Database Interface Definition
    public interface ISENCIndex
    {
        long ID
        {
            get; set;
        }
        string CellName
        {
            get; set;
        }
    }

    /// <summary>
    /// Cells reach the queue in two ways: from an exchange set with an optional import summary, or
    /// with a list of per-cell import results.
    /// </summary>
    public interface ISencCompiler
    {
        /// <summary>
        /// importResults defaults to null, so a cell can be queued with no import summary at all.
        /// </summary>
        void AddExchangeSetENCToCompileQueue(IS57ENC enc, S63ImportSummary importResults=null);
        void AddENCToCompileQueue(IS57ENC enc, List<S63ImportResult> cellResults);
        void SignalWait();
        /// <summary>
        /// A ManualResetEvent stays signalled until it is reset, so every thread waiting on it is
        /// released at once rather than one at a time.
        /// </summary>
        System.Threading.ManualResetEvent SyncEvent { get; }
        /// <summary>
        /// The manager points back to this compiler through IENCSQLDBManager.SencCompiler, so both
        /// properties must be set for either side to reach the other.
        /// </summary>
        IENCSQLDBManager DBManager { get; set; }
        void ClearWait();
        void Reset();
        void ShutDown();
        void Run(bool flag);
        /// <summary>
        /// OnCompileENCCompleted hands over the next cell with its results, while OnCompileENC
        /// passes only a cell name; both are settable properties, so assigning one replaces any
        /// handler set before.
        /// </summary>
        OnCompileENCCompleted OnCompileENCCompleted { get; set; }
        OnComileENC OnCompileENC { get; set; }
        CompilerState State { get; }
    }

    /// <summary>
    /// Extends the Quamero data-set discovery model with catalogue, on-board, permit and compile
    /// fields for one cell; most value members are nullable, so a missing edition, date, bound or
    /// code reads as null and callers must check before using it.
    /// </summary>
    public interface IS57ENC : global::Quamero.Data.IHO.Model.IDataSetDiscovery
    {
        IENCProduct Product
        {
            get; set;
        }
        string DataServer
        {
            get; set;
        }
        string BaseCellFileReference
        {
            get; set;
        }
        /// <summary>
        /// The catalogue Edition and IssueDate sit beside OnBoardEdition and OnBoardIssueDate, so
        /// the published values and the installed ones can be compared field by field.
        /// </summary>
        int? Edition
        {
            get; set;
        }
        DateTime? IssueDate
        {
            get; set;
        }
        int? OnBoardEdition
        {
            get; set;
        }
        DateTime? OnBoardIssueDate
        {
            get; set;
        }
        DateTime? LastUpdateDate
        {
            get; set;
        }
        int? LastUpdateNumber
        {
            get; set;
        }
        string Title
        {
            get; set;
        }
        /// <summary>
        /// This is an int?, not the UsageBand enum, so comparing it with enum members needs a cast,
        /// and a null means no band is recorded.
        /// </summary>
        int? UsageBand
        {
            get; set;
        }
        /// <summary>
        /// The extent is held three ways, as corner points, as four float edges and as the get-only
        /// Bounds; the interface does not tie them together, so the implementation decides how
        /// Bounds is worked out.
        /// </summary>
        GPoint TopLeft
        {
            get; set;
        }
        GPoint BottomRight
        {
            get; set;
        }
        byte[] Geom
        {
            get; set;
        }
        Drasavo.IO.Spatial.GBounds Bounds
        {
            get;
        }
        /// <summary>
        /// Permit and HasPermit are get-only, so a permit cannot be attached through this
        /// interface; AddPermit, UpdatePermitDetails and Deactivate are the manager's permit
        /// methods.
        /// </summary>
        IENCPermit Permit
        {
            get;
        }
        bool HasPermit
        {
            get;
        }
        long ID
        {
            get;
        }
        /// <summary>
        /// A bool flag and an int? both describe compilation to SENC; the interface leaves how the
        /// two relate to the implementation.
        /// </summary>
        bool IsCompiledToSENC
        {
            get; set;
        }
        DateTime? LastUpate
        {
            get; set;
        }
        int? CompiledToSENC
        {
            get; set;
        }
        float? NLat
        {
            get; set;
        }
        float? SLat
        {
            get; set;
        }
        float? ELong
        {
            get; set;
        }
        float? WLong
        {
            get; set;
        }
        long? FileSize
        {
            get; set;
        }
        /// <summary>
        /// The text status and the int? code sit beside FileLoadStatus, which is typed as
        /// S63ErrorCode; an integer code nn casts to SSEnn.
        /// </summary>
        string S63Status
        {
            get; set;

        }
        int? S63Code
        {
            get; set;
        }
        int? ServiceLevel
        {
            get; set;
        }
        string ProducerCode
        {
            get; set;
        }
        /// <summary>
        /// FileLoadStatus is not nullable, so an unset value reads as NoError (0) rather than
        /// Unknown (-1).
        /// </summary>
        S63ErrorCode FileLoadStatus
        {
            get; set;
        }
        int? LastUpdateNumberApplied
        {
            get; set;
        }
        string FileName
        {
            get; set;
        }
        /// <summary>
        /// FileReferences is get-only and Add appends a single reference, so references are added
        /// one by one rather than by replacing the collection.
        /// </summary>
        IEnumerable<IENCFileReference> FileReferences
        {
            get;
        }
        bool? IsCompressed
        {
            get;
            set;
        }
        bool? IsEncrypted
        {
            get;
            set;
        }
        int? BaseCellUpdateNumber
        {
            get;
            set;
        }
        int? PreviousEditionLatestUpdateNuber
        {
            get;
            set;
        }
        string BaseCellLocation
        {
            get;
            set;
        }
        string CancelledCellReplacements
        {
            get; set;
        }
        int? IssuingAuthority
        {
            get; set;
        }
        DateTime? ReferenceDate
        {
            get;
            set;
        }
        List<Drasavo.IO.SHP.Shape> Shapes
        {
            get;
            set;
        }
        void Add(IENCFileReference reference);
        /// <summary>
        /// OnBoardStatus is an int, not ENCOnBoardStatus, so comparing it with UpToDate (1) or
        /// NotUpToDate (2) needs a cast.
        /// </summary>
        int OnBoardStatus
        {
            get;
        }
        /// <summary>
        /// The voyage-plan checklist entry of this cell, when a plan lists it.
        /// </summary>
        object CheckListItem { get; set; }
    }

    /// <summary>
    /// Describes one file of a cell by volume, file name, path, extent and CRC; ENCID is a long?,
    /// so a reference can exist without a linked cell.
    /// </summary>
    public interface IENCFileReference
    {
        long ID
        {
            get;
        }
        IENCProduct ProductType
        {
            get;
        }
        long? ENCID
        {
            get;
        }
        IS57ENC ENC
        {
            get; set;
        }
        string DataServer
        {
            get; set;
        }
        string CellName
        {
            get; set;
        }
        string Volume
        {
            get; set;
        }
        string FileName
        {
            get; set;
        }
        string FilePath
        {
            get; set;
        }
        float? NLat
        {
            get; set;
        }
        float? ELong
        {
            get; set;
        }
        float? SLat
        {
            get; set;
        }
        float? WLong
        {
            get; set;
        }
        string Comment
        {
            get; set;
        }
        int? CompiledToSENC
        {
            get; set;
        }
        string CRC
        {
            get; set;
        }
        GBounds Bounds
        {
            get;
        }
        long? FileSize
        {
            get; set;
        }
        int? S63Code
        {
            get; set;
        }
    }

    /// <summary>
    /// The manager exposes these rows through ENCAccesLogs and through GetUsage, which takes a
    /// look-back in days; ENCID here is an int, while IS57ENC.ID is a long.
    /// </summary>
    public interface IENCAccessLog
    {
        long ID
        {
            get;
        }
        int ENCID
        {
            get; set;
        }
        IS57ENC ENC
        {
            get; set;
        }
        int AccessCount
        {
            get; set;
        }
        int AccessType
        {
            get; set;
        }
        DateTime AccessDate
        {
            get; set;
        }
        DateTime LastUpdate
        {
            get; set;
        }
    }

    /// <summary>
    /// ExpiryDate is nullable, so the two get-only expiry flags have to give an answer when no date
    /// is set; how they decide is up to the implementation.
    /// </summary>
    public interface IENCPermit
    {
        string CellName
        {
            get; set;
        }
        string DataServer
        {
            get; set;
        }
        DateTime? ExpiryDate
        {
            get; set;
        }
        DateTime? LastUpdate
        {
            get; set;
        }
        string PermitString
        {
            get; set;
        }
        bool IsExpiringWithin30Days
        {
            get;
        }
        bool IsExpired
        {
            get;
        }
        IS57ENC ENC
        {
            get;
        }
    }

    /// <summary>
    /// Week, Year, UpdateStatus and IsBaseImportRecord are all get-only, so their values come from
    /// the implementation rather than from callers.
    /// </summary>
    public interface IImportHistory
    {
        long ID
        {
            get;
        }
        IENCProduct ProductType
        {
            get;
        }
        DateTime? IssueDate
        {
            get; set;
        }
        DateTime LastUpdate
        {
            get; set;
        }
        string FileReference
        {
            get; set;
        }
        string Comment
        {
            get; set;
        }
        int Week
        {
            get;
        }
        int Year
        {
            get;
        }
        ENCOnBoardStatus UpdateStatus
        {
            get;
        }
        bool IsBaseImportRecord
        {
            get;
        }
    }

    /// <summary>
    /// ReferenceDate is the only settable member; the manager's UpdateReferenceDate takes a product
    /// and a date and returns an int.
    /// </summary>
    public interface IENCProduct
    {
        long ID
        {
            get;
        }
        string Name
        {
            get;
        }
        DateTime ReferenceDate
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Only RootFolder can be set; the other folder names are get-only and reported by the
    /// implementation, and GetProductFolder chooses one by ProductTypeEnum.
    /// </summary>
    public interface IFolderLookup
    {
        string HWID
        {
            get;
        }
        string RootFolder
        {
            get; set;
        }
        string AVCSFolder
        {
            get;
        }
        string NOAAFolder
        {
            get;
        }
        string ARCSFolder
        {
            get;
        }
        string PRIMARFolder
        {
            get;
        }
        string AUSFolder
        {
            get;
        }
        string NZFolder
        {
            get;
        }
        string DatabaseFolder
        {
            get;
        }
        string UndefinedFolder
        {
            get;
        }
        string GetProductFolder(ProductTypeEnum productType);
    }

    /// <summary>
    /// IENCFinder already includes the file and permit finders, so naming them again here adds no
    /// members.
    /// </summary>
    public interface IENCSQLDBManager : IENCFinder, IENCFileFinder, IENCPermitFinder
    {
        IFolderLookup VolumeLoader
        {
            get;
        }
        string SENCFolder
        {
            get;
        }
        event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// The record sets are IQueryable, so filters composed on them go to the query provider,
        /// and each enumeration runs the query again rather than reusing earlier results.
        /// </summary>
        IQueryable<IENCProduct> ProductTypes
        {
            get;
        }
        IQueryable<IENCPermit> Permits
        {
            get;
        }
        IQueryable<IS57ENC> ENCs
        {
            get;
        }
        IQueryable<IENCFileReference> ENCFileReferences
        {
            get;
        }
        IQueryable<IS57ENC> AVCS
        {
            get;
        }
        IQueryable<IS57ENC> PRIMAR
        {
            get;
        }
        IQueryable<IS57ENC> NOAA
        {
            get;
        }
        IQueryable<IS57ENC> GetDBView(UsageBand view);
        IQueryable<IENCAccessLog> ENCAccesLogs
        {
            get;
        }
        IQueryable<IENCAccessLog> GetUsage(int lookBackDays);
        IQueryable<IS57ENC> GetLatestENCs(IENCProduct pt);
        IQueryable<IImportHistory> Imports
        {
            get;
        }
        // Find all permitted ENCs without checking bounds.
        List<IS57ENC> PermittedENCs
        {
            get;
        }
        List<IS57ENC> UnPermittedENCs
        {
            get;
        }
        /// <summary>
        /// Cells can be looked up by name with the product fixed to AVCS, by name with a product
        /// given, or by numeric ID.
        /// </summary>
        IS57ENC GetAVCSByName(string strName);
        IS57ENC GetENC(string strName, IENCProduct pt);
        IS57ENC GetENC(long id);
        bool ENCRequiresUpdate(IS57ENC enc);
        DateTime GetTimeStamp();
        string GetBaseCellPath(IS57ENC enc);
        void AddProduct(Product product, IENCProduct pt);
        /// <summary>
        /// Cells and file references are created from catalogue records, and NOAA and PRIMAR each
        /// have their own insert and update methods that read an XElement.
        /// </summary>
        IS57ENC AddedENCFromCatalogueRecord(CatalogRecord insertRecord, IENCProduct productType);
        IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IENCProduct productType);
        IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IS57ENC ienc);
        void UpdateNOAACatRecord(IS57ENC enc, XElement cellElement);
        IS57ENC InsertNOAACatRecord(XElement cellElement);
        IS57ENC InsertPRIMARCatRecord(XElement cell);
        void UpdatePRIMARCatRecord(IS57ENC enc, XElement cellElement);
        /// <summary>
        /// Permits are added from an ENCPermit for a product, updated in place from another
        /// ENCPermit, or deactivated by passing the stored record.
        /// </summary>
        IENCPermit AddPermit(Drasavo.Data.ENC.ENCPermit encPermit, IENCProduct pt);
        void UpdatePermitDetails(IENCPermit isqlPermit, Drasavo.Data.ENC.ENCPermit permit);
        void Deactivate(IENCPermit sqlPermit);
        /// <summary>
        /// Import history is looked up and updated by a reference string together with a product;
        /// the comments argument defaults to null.
        /// </summary>
        IImportHistory GetLatestImport(string reference, IENCProduct pt);
        void UpdateImportHistory(string reference, IENCProduct pt, DateTime dateTime, string comments = null);
        void UpdateGeomNoSave(IS57ENC enc, IEnumerable<Drasavo.IO.SHP.Shape> shapes);
        void Add(IS57ENC enc);
        /// <summary>
        /// results defaults to null and deleteManualUpdates to false, so UpdateJeix can be called
        /// with only the cell.
        /// </summary>
        void UpdateJeix(IS57ENC enc, List<S63ImportResult> results = null, bool deleteManualUpdates = false);
        void UpdateSENCIndex(IS57ENC enc);
        DateTime TimeStamp
        {
            get;
        }
        IENCProduct GetENCProduct(ProductTypeEnum productType);
        /// <summary>
        /// This is public, so code outside the manager can raise ProgressChanged with its own
        /// sender and arguments.
        /// </summary>
        void NotifyProgressChanged(object sender, ProgressChangedEventArgs e);
        ISencCompiler SencCompiler
        {
            get; set;
        }
        /// <summary>
        /// pt defaults to AVCS (0), so a call with only the candidate list uses AVCS as the
        /// preferred product.
        /// </summary>
        List<IS57ENC> CellPreferredProductSelector(List<IS57ENC> candidates, ProductTypeEnum pt = ProductTypeEnum.AVCS);
        List<IENCFileReference> GetAllENCReferences(IENCProduct pt, IS57ENC enc);
        List<IENCFileReference> GetAllENCReferences(IENCProduct pt, string fileName);
        void Refresh();
        /// <summary>
        /// Takes an Action to run on refresh; whether a later call replaces or adds to an earlier
        /// one is left to the implementation.
        /// </summary>
        void BindRefreshCallBack(Action onRefresh);
        void RemoveFileReferences(IS57ENC enc);
        int RunSQL(string sql);
        void SaveChanges();
        void Delete(IENCProduct pt);
        void Delete(IImportHistory historyItem);
        /// <summary>
        /// forceSave defaults to false, so Delete(enc) alone does not ask for an immediate save.
        /// </summary>
        void Delete(IS57ENC enc, bool forceSave = false);
        void LogENCAccess(IS57ENC enc, ENCAccessType accessType);
        void ClearLookups();
        ENCCollection GetENCSWeb();
        int UpdateReferenceDate(IENCProduct pt, DateTime dateTime);
        S57Cell CreateS57Cell(IS57ENC enc);
    }

    public delegate void DeleteS57(IS57ENC enc);

    public interface IENCManualUpdater
    {
        void AddUpdate(S57Cell cell, string filePath, string volume);
        void AddBaseCell(ProductTypeEnum type, CatalogRecord baseRecord, string filePath, UsageBand usage);
    }

    public interface IENCUpdateLogger
    {
        void Log(string id, string msg, bool isManual, bool updateAccepted);
        void Log(string id, int recordName, string msg, bool isManual, bool updateAccepted);
    }
    #endregion

    #region Database Implementation
    public delegate long LookUpDelegate(string cellName);
    /// <summary>
    /// A default on a delegate parameter applies to calls through this delegate type, so callers
    /// may leave out saveChanges and the handler then receives false.
    /// </summary>
    public delegate void UpdateInsertS57(IENCSQLDBManager eNCSQLDBManager, IS57ENC enc, bool saveChanges = false);
    public delegate void OnLoadENC(IS57ENC enc, bool allowMultiple);
    public delegate void OnDeleteENC(IS57ENC enc);
    /// <summary>
    /// OnComileENC passes only the cell name, while OnCompileENCCompleted passes the next cell
    /// together with its results.
    /// </summary>
    public delegate void OnComileENC(string cellName);
    public delegate void OnCompileENCCompleted(IS57ENC nextEnc, List<S63ImportResult> cellResults);
    #endregion
}
