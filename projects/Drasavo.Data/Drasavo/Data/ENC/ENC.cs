/*
 * Declares the shared contracts for chart cells and route checking: finders that look cells up by
 * ID, bounds, polyline or point, a permit lookup by cell name, vessel dimensions with company
 * under-keel-clearance policy, and mariner validation settings. IENCFinder joins the file and
 * permit finders, so one implementer answers both kinds of query. The bounds and line queries
 * return cell IDs, and a second call by ID through LookUpENCEntity or FindLatest turns each ID
 * into a record. The enums give status codes, usage bands, product scope and service level, most
 * with EnumDisplayString text. The delegates carry callbacks for route validation, uploads, cell
 * lookup, leg monitoring and writing query results.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S57;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.Common;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// The handler receives the whole Route and returns nothing, so any outcome of the check has to
    /// be recorded by the handler itself.
    /// </summary>
    public delegate void OnValidateRoute(Drasavo.Data.Navigation.Route route);
    /// <summary>
    /// Partial is the first member and so 0, which makes Partial the value of an uninitialised
    /// ProductType.
    /// </summary>
    public enum ProductType
    {
        Partial,
        Full
    }
    public enum S63ErrorCode
    {
        /// <summary>
        /// Unknown is -1 while NoError is 0, so an uninitialised S63ErrorCode reads as NoError,
        /// shown as Installed Ok, not as Unknown; Unknown has to be assigned explicitly.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unknown status")]
        Unknown = -1,
        //Decoding the ENC exchange set
        [EnumDisplayString(DisplayString="Installed Ok")]
        NoError = 0,
        /// <summary>
        /// Each SSEnn member's numeric value equals nn, so an integer code casts straight to its
        /// member: (S63ErrorCode)21 is SSE21 and 0 is NoError.
        /// </summary>
        [EnumDisplayString(DisplayString="Invalid self signed key")]
        SSE01 = 1,
        [EnumDisplayString(DisplayString = " Self signed key format is incorrect")]
        SSE02 = 2,
        [EnumDisplayString(DisplayString = "Invalid self signed key")]
        SSE03 = 3,
        [EnumDisplayString(DisplayString = "SA signed data server certificate format is incorrect")]
        SSE04 = 4,
        [EnumDisplayString(DisplayString = "SA digital certificate (X509) file not available")]
        SSE05 = 5,
        [EnumDisplayString(DisplayString = " A new SA signed data server certificate may be available")]
        SSE06 = 6,
        [EnumDisplayString(DisplayString = "SA signed digital certificate (X509) file not available")]
        SSE07 = 7,
        [EnumDisplayString(DisplayString = "SA digital certificate (X509) file format is incorrect")]
        SSE08 = 8,
        [EnumDisplayString(DisplayString = "Invalid ENC signature")]
        SSE09 = 9,
        [EnumDisplayString(DisplayString = "Permits not available for Data Server")]
        SSE10 = 10,
        [EnumDisplayString(DisplayString = "Cell permit file not found")]
        SSE11 = 11,
        [EnumDisplayString(DisplayString = " Cell permit format is incorrect")]
        SSE12 = 12,
        [EnumDisplayString(DisplayString = "Cell permit checksum incorrect")]
        SSE13 = 13,
        [EnumDisplayString(DisplayString = "Incorrect system date")]
        SSE14 = 14,
        [EnumDisplayString(DisplayString = "Subscription service has expired")]
        SSE15 = 15,
        [EnumDisplayString(DisplayString = " ENC CRC value is incorrect")]
        SSE16 = 16,
        [EnumDisplayString(DisplayString = "Userpermit is invalid - incorrect checksum")]
        SSE17 = 17,
        [EnumDisplayString(DisplayString = "HW_ID format is incorrect")]
        SSE18 = 18,
        [EnumDisplayString(DisplayString = "Permits not valid for this system")]
        SSE19 = 19,
        [EnumDisplayString(DisplayString = "Subscription service will expire in less than 30 days.")]
        SSE20 = 20,
        [EnumDisplayString(DisplayString = " Decryption failed - no valid cell permit found")]
        SSE21 = 21,
        [EnumDisplayString(DisplayString = "SA Digital certificate (X509) has expired")]
        SSE22 = 22,
        [EnumDisplayString(DisplayString = "Non sequential update")]
        SSE23 = 23,
        [EnumDisplayString(DisplayString = "ENC signature format is incorrect")]
        SSE24 = 24,
        [EnumDisplayString(DisplayString = "ENC permit has expired")]
        SSE25 = 25,
        [EnumDisplayString(DisplayString = "ENC not authenticated")]
        SSE26 = 26,
        [EnumDisplayString(DisplayString = "ENC not up to date")]
        SSE27 = 27,
    }

    public interface IENCFileFinder
    {
        int MinUsage { get; set; }
        int MaxUsage { get; set; }
        /// <summary>
        /// Both lookups take the numeric cell ID: one returns the catalogue entry, the other an
        /// S57Cell for the same ID.
        /// </summary>
        IS57ENC LookUpENCEntity(long cellID);
        Drasavo.Data.ENC.S57Cell FindLatest(long id);
        /// <summary>
        /// These return IDs rather than records; pass each ID to LookUpENCEntity or FindLatest to
        /// reach the cell itself.
        /// </summary>
        List<long> FindByBounds(GBounds bounds);
        /// <summary>
        /// The polyline arrives as an IEnumerable of points together with an int preference; the
        /// result is again a list of cell IDs.
        /// </summary>
        List<long> IntersectsLine(IEnumerable<GPoint> points, int preferred);
    }

    public interface IENCPermitFinder
    {
        ENCPermit FindPermit(string cellName);
        /// <summary>
        /// This collection holds the concrete ENCPermit type that FindPermit also returns, not the
        /// IENCPermit records used by the database layer.
        /// </summary>
        ICollection<ENCPermit> ENC { get; }
    }

    /// <summary>
    /// Any implementer must supply every file and permit lookup as well as the two point queries
    /// below.
    /// </summary>
    public interface IENCFinder : IENCFileFinder, IENCPermitFinder
    {
        /// <summary>
        /// Cells with a permit and cells without one are asked for by separate calls, each taking
        /// the same point and returning its own list.
        /// </summary>
        List<IS57ENC> FindPermittedCellByPoint(GPoint pt);
        List<IS57ENC> FindUnPermittedCellByPoint(GPoint pt);
    }
    /// <summary>
    /// Holds the dimensions as doubles; the IVesselInfo interface in the navigation namespace holds
    /// length, beam and draft as floats, so the two are not interchangeable.
    /// </summary>
    public interface IVesseInfo
    {
        double VesselLength
        {
            get;
            set;
        }
        double VesselBeam
        {
            get;
            set;
        }
        double VesselHeight
        {
            get;
            set;
        }
        double VesselDraught
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds two values per phase to the vessel figures: open sea and coastal pair a draught
    /// percentage with a metre figure, approaches pair heel with metres, and berthing pairs a
    /// breadth percentage with metres.
    /// </summary>
    public interface ICompanyUKCPolicy : IVesseInfo
    {
        // Open sea policy
        double CompanyUKCPolicyOpenSeaDraughtPercentage
        {
            get;
            set;
        }
        double CompanyUKCPolicyOpenSeaDraughtMeters
        {
            get;
            set;
        }

        // Any Considerations for U.K.C.
        double CompanyUKCPolicyCoastalDraughtPercentage
        {
            get;
            set;
        }
        double CompanyUKCPolicyCoastalDraughtMeters
        {
            get;
            set;
        }

        // Approaches Policy
        double CompanyUKCPolicyApproachesHeel
        {
            get;
            set;
        }
        double CompanyUKCPolicyApproachesDraughtMeters
        {
            get;
            set;
        }

        // Berthing Policy
        double CompanyUKCPolicyBerthingBreadthPercentage
        {
            get;
            set;
        }
        double CompanyUKCPolicyBerthingDraughtMeters
        {
            get;
            set;
        }
    }
    /// <summary>
    /// All three settings are plain doubles with getters and setters, so the interface sets no
    /// range on them; checking the values is left to the implementation.
    /// </summary>
    public interface IRouteValidationOptions
    {
        double MarinerSafetyContour
        {
            get; set;
        }
        double MarinerSafetyDepth
        {
            get; set;
        }
        double ENCQueryProximity
        {
            get; set;
        }
    }
    /// <summary>
    /// The working folder and the path arrive as two separate strings, so the handler combines them
    /// itself if it needs a full location.
    /// </summary>
    public delegate void OnUploadToTheCloud(string workingFolder, string path);
    public delegate S57Cell LookUpS57Cell(Drasavo.Data.IHO.Feature searchFeature);
    /// <summary>
    /// Returns a bool for one leg given by its two end points and a proximity, so a caller can test
    /// legs one at a time.
    /// </summary>
    public delegate bool MonitorLeg(GPoint start, GPoint end, double proximity);
    /// <summary>
    /// Each cell feature maps to a HashSet of point pairs, so a pair reported twice for the same
    /// feature is kept once; the route point marks the start of the leg the results belong to.
    /// </summary>
    public delegate void OnWriteResults(global::Quamero.Data.IHO.Model.IDataSetDiscovery cell, Dictionary<global::Quamero.Data.IHO.Model.ICellFeature, HashSet<Drasavo.Data.Query.PointPair>> results, Drasavo.Data.Navigation.RoutePoint startOfLeg);

    /// <summary>
    /// Overview through Berthing run from 1 to 6 in the order of the S-57 navigational purposes,
    /// and NonENC is 0, so it is the value of an uninitialised UsageBand.
    /// </summary>
    public enum UsageBand
    {
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="NonENC")]
        NonENC=0,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="Overview")]
        Overview=1,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="General")]
        General=2,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="Coastal")]
        Coastal=3,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="Approach")]
        Approach=4,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="Harbour")]
        Harbour=5,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="Berthing")]
        Berthing=6,
        [global::Quamero.Data.Utils.EnumDisplayStringAttribute(DisplayString="AIO")]
        AIO=8,
        // Names UsageBandInfo reads: the US spelling, and the two bands beyond the navigational
        // purposes (7 is the free value below AIO).
        Harbor=Harbour,
        /// <summary>
        /// Harbor shares value 5 with Harbour, so Enum.ToString or Enum.GetName for 5 may give
        /// either name; RESERVED4, RADAR and Paper carry no EnumDisplayString, unlike the members
        /// above.
        /// </summary>
        RESERVED4=7,
        RADAR=9,
        Paper=10
    }

    /// <summary>
    /// Unknown is -1, so an uninitialised ServiceLevel is Subscription (0) rather than Unknown;
    /// IS57ENC.ServiceLevel is an int?, so comparing it with these members needs a cast.
    /// </summary>
    public enum ServiceLevel
    {
        Unknown=-1,
        Subscription=0,
        SinglePurchase=1
    }
}
