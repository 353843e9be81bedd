using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Drasavo.Data.API;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan.DB;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// A passage plan: its routes, the mariner's objects drawn for it (annotations, lines, danger
    /// lines, parallel index lines, position lines), the log book, the product checklist, the
    /// appraisal and planning checklists and the approval state. The plan being worked on is
    /// CurrentPlan; it is kept in the plan database (DBManager.Manager) and travels to other
    /// stations as XML (GetData / ReadFromStream).
    /// </summary>
    [Serializable]
    public partial class VoyagePlan : AbstractXMLSerialisable, IMarinerObjectValidation, IRouteTransferHeader
    {
        // --- settings shared by all plans

        public static VoyagePlan CurrentPlan { get; set; }

        public static IRouteValidationOptions RouteValidationOptions { get; set; }

        public static ICompanyUKCPolicy CompanyUKCPolicy { get; set; }

        /// <summary>
        /// Draft given to a new route when the plan has none.
        /// </summary>
        public static double DefaultDraft { get; set; }

        public static string DefaultVesselName { get; set; } = string.Empty;

        /// <summary>
        /// Raised after each save that other stations should follow.
        /// </summary>
        public static event Action OnSync;

        /// <summary>
        /// Asked before a plan received from another station replaces anything; no handler means no.
        /// </summary>
        public static Func<bool> ImportVoyagePlan { get; set; } = () => false;

        /// <summary>
        /// Set by the display to show a stored plan; called with the plan's header when a plan
        /// received from another station has been stored (true) and loaded.
        /// </summary>
        public static Action<IPassagePlan, bool, int, object> OnShowPlan { get; set; }

        // --- plan content

        private readonly List<string> deletedRoutes = new List<string>();

        public VoyagePlan()
        {
            Name = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        }

        public long ID { get; set; }

        public string Name { get; set; }

        public RouteCollection AllRoutes { get; set; } = new RouteCollection();

        public PlanOverview PlanOverview { get; set; } = new PlanOverview();

        public Annotations Annotations { get; set; } = new Annotations();

        public LineCollection Lines { get; set; } = new LineCollection();

        public List<DangerLine> DangerLines { get; set; } = new List<DangerLine>();

        public List<ParallelIndexLine> ParallelIndexLines { get; set; } = new List<ParallelIndexLine>();

        public PositionLineCollection PositionLines { get; set; } = new PositionLineCollection();

        public List<LogbookItem> LogBook { get; set; } = new List<LogbookItem>();

        public ProductCheckList ProductCheckList { get; set; } = new ProductCheckList();

        public PhaseChecklist AppraisalPhaseChecklist { get; set; } = new PhaseChecklist();

        public PhaseChecklist PlanningPhaseChecklist { get; set; } = new PhaseChecklist();

        public RevisionControl RevisionControl { get; set; } = new RevisionControl();

        /// <summary>
        /// The chart cells on the product checklist.
        /// </summary>
        [XmlIgnore]
        public List<IS57ENC> ProductChecklistENCCells => ProductCheckList.ENCCells;

        [XmlIgnore]
        public List<IDataSetDiscovery> DataSetDiscoveries => ProductCheckList.ENCCells.Cast<IDataSetDiscovery>().ToList();

        public override string ToString()
        {
            return Name;
        }

        // --- approval

        /// <summary>
        /// The checklist of the current phase must be complete; an amending plan cannot be
        /// approved.
        /// </summary>
        [XmlIgnore]
        public bool CanBeApproved
        {
            get
            {
                switch (RevisionControl.CurrentPhase)
                {
                    case PlanPhase.Review:
                        return AppraisalPhaseChecklist.IsComplete;
                    case PlanPhase.Planning:
                        return !RevisionControl.ApprovalFlag && PlanningPhaseChecklist.IsComplete;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Approving the appraisal (Review) moves the plan on to Planning; approving the planning
        /// phase sets the approval flag. Nothing changes when the plan cannot be approved.
        /// </summary>
        public void ApprovedBy(string approver)
        {
            if (!CanBeApproved)
                return;

            RevisionControl.ModifiedBy = approver;
            RevisionControl.ModifiedDateTime = DateTime.Now;
            if (RevisionControl.CurrentPhase == PlanPhase.Review)
                RevisionControl.CurrentPhase = PlanPhase.Planning;
            else
                RevisionControl.ApprovalFlag = true;
        }

        /// <summary>
        /// Withdraws the approval and takes the plan back to its appraisal.
        /// </summary>
        public void UnApproved()
        {
            RevisionControl.ApprovalFlag = false;
            RevisionControl.CurrentPhase = PlanPhase.Review;
            RevisionControl.ModifiedDateTime = DateTime.Now;
        }

        // --- route transfer header

        [XmlIgnore]
        public string Author => RevisionControl.ModifiedBy;

        /// <summary>
        /// "Approved" once the planning phase is approved, else the name of the plan phase.
        /// </summary>
        [XmlIgnore]
        public string Status => RevisionControl.ApprovalFlag ? "Approved" : RevisionControl.CurrentPhase.ToString();

        [XmlIgnore]
        public string VesselName => DefaultVesselName;

        /// <summary>
        /// The main route's cross-track limit, metres; 0 without a route.
        /// </summary>
        [XmlIgnore]
        public double CrossTrackLimit => AllRoutes?.MainRoute?.CrossTrackLimit ?? 0;

        // --- hooks for the instruments (InstrumentPanel)

        public static IRouteTransferHeader GetRouteTransferHeader()
        {
            return CurrentPlan;
        }

        public static IMarinerObjectValidation GetMarinerObjects()
        {
            return CurrentPlan;
        }

        public static Route GetSelectedRoute()
        {
            return CurrentPlan?.AllRoutes?.SelectedRoute;
        }

        /// <summary>
        /// The latest entry of the current plan's log book, by its time.
        /// </summary>
        public static ILogbookItem GetLastLogBookEntry()
        {
            return CurrentPlan?.LogBook?.OrderBy(l => l.DateTime).LastOrDefault();
        }

        /// <summary>
        /// The position of the latest log-book entry of the current plan (the fix logged on
        /// anchoring), from which the anchor watch measures.
        /// </summary>
        public static GeogPosition GetAnchorPosition()
        {
            return GetLastLogBookEntry()?.Position;
        }

        /// <summary>
        /// The cross-track corridor of the current main route (as GetRouteZone).
        /// </summary>
        public static List<GPoint> GetCrossTrackZone()
        {
            return GetRouteZone();
        }

        // --- routes

        public static Route GetMainRoute()
        {
            return CurrentPlan?.AllRoutes?.MainRoute;
        }

        /// <summary>
        /// Outline of the corridor (cross-track limits and turns) around the current main route;
        /// empty with no plan or route.
        /// </summary>
        public static List<GPoint> GetRouteZone()
        {
            var route = GetMainRoute();
            if (route == null || route.Count < 2)
                return new List<GPoint>();
            return route.Zone;
        }

        /// <summary>
        /// The automatic minimum-depth annotation of a leg of the current plan, if any.
        /// </summary>
        public static AnnotationPoint GetMinDepthAnnotationPoint(int leg)
        {
            return CurrentPlan?.Annotations?.FirstOrDefault(a => a.WarningType == HazardType.MinLegDepth && a.SortingIndex == leg);
        }

        /// <summary>
        /// Gives a route the plan's voyage figures (or the defaults) and the plan's squat
        /// calculation.
        /// </summary>
        public void SetDefaults(Route route)
        {
            if (route == null)
                return;

            route.Draft = PlanOverview.Draft > 0 ? PlanOverview.Draft : DefaultDraft;
            route.Displacement = PlanOverview.VolumeDisplacement;
            if (PlanOverview.ExpectedSpeed > 0)
                route.ExpectedSpeed = PlanOverview.ExpectedSpeed;
            if (PlanOverview.VesselTurnRadius > 0)
                route.VesselTurnRadius = PlanOverview.VesselTurnRadius;
            if (PlanOverview.ETD != default(DateTime))
                route.ETD = PlanOverview.ETD;
            if (route.OnGetMinDepthAnnotation == null)
                route.OnGetMinDepthAnnotation = GetMinDepthAnnotationPoint;
            route.CalcSquat = p => CreateSquatCalculation().CalcSquat(p);
        }

        /// <summary>
        /// Marks every leg of every route as not validated, so the plan has to be validated again.
        /// </summary>
        public void ClearValidation()
        {
            foreach (Route route in AllRoutes)
            {
                route.IsValidated = false;
            }
        }

        /// <summary>
        /// The route is removed from the database at the next save.
        /// </summary>
        public void NotifyRouteDelete(string uniqueID)
        {
            if (!string.IsNullOrEmpty(uniqueID) && !deletedRoutes.Contains(uniqueID))
                deletedRoutes.Add(uniqueID);
        }

        [XmlIgnore]
        public IEnumerable<string> DeletedRoutes => deletedRoutes;

        // --- squat

        /// <summary>
        /// Squat in metres at the given speed (knots), from the plan's draft and displacement and
        /// the vessel's length and beam.
        /// </summary>
        public double CalcSquat(double speed, UKCCalculationType calcType)
        {
            return CreateSquatCalculation().CalcSquat(speed, calcType);
        }

        /// <summary>
        /// Length x beam x draft of the vessel, m3.
        /// </summary>
        public double CalcBlockVolume(double draft)
        {
            return CreateSquatCalculation().CalcBlockVolume(draft);
        }

        private BarrasFormula CreateSquatCalculation()
        {
            var barras = new BarrasFormula()
            {
                VesselLength = PlanOverview.VesselLOA,
                VesselBeam = PlanOverview.VesselBeam,
                VesselDraught = PlanOverview.Draft > 0 ? PlanOverview.Draft : DefaultDraft,
                VolumeDisplacement = PlanOverview.VolumeDisplacement,
                DefaultSpeed = PlanOverview.ExpectedSpeed
            };
            if (CompanyUKCPolicy != null)
            {
                barras.VesselHeight = CompanyUKCPolicy.VesselHeight;
                barras.CompanyUKCPolicyOpenSeaDraughtPercentage = CompanyUKCPolicy.CompanyUKCPolicyOpenSeaDraughtPercentage;
                barras.CompanyUKCPolicyOpenSeaDraughtMeters = CompanyUKCPolicy.CompanyUKCPolicyOpenSeaDraughtMeters;
                barras.CompanyUKCPolicyCoastalDraughtPercentage = CompanyUKCPolicy.CompanyUKCPolicyCoastalDraughtPercentage;
                barras.CompanyUKCPolicyCoastalDraughtMeters = CompanyUKCPolicy.CompanyUKCPolicyCoastalDraughtMeters;
                barras.CompanyUKCPolicyApproachesHeel = CompanyUKCPolicy.CompanyUKCPolicyApproachesHeel;
                barras.CompanyUKCPolicyApproachesDraughtMeters = CompanyUKCPolicy.CompanyUKCPolicyApproachesDraughtMeters;
                barras.CompanyUKCPolicyBerthingBreadthPercentage = CompanyUKCPolicy.CompanyUKCPolicyBerthingBreadthPercentage;
                barras.CompanyUKCPolicyBerthingDraughtMeters = CompanyUKCPolicy.CompanyUKCPolicyBerthingDraughtMeters;
            }
            return barras;
        }

        // --- product checklist

        /// <summary>
        /// Re-reads the state of each listed cell from the chart database and, where a cell of the
        /// preferred product type covers the same cell name, lists that one instead.
        /// </summary>
        public void UpdateProductChecklist(IENCSQLDBManager dbm, ProductTypeEnum preferred)
        {
            try
            {
                var cells = ProductCheckList.ENCCells.ToList();
                if (cells.Count == 0 && dbm != null)
                {
                    foreach (var item in ProductCheckList.Where(i => i.IsENC && i.ProductID != 0))
                    {
                        var enc = dbm.LookUpENCEntity(item.ProductID);
                        if (enc != null)
                            cells.Add(enc);
                    }
                }

                ProductCheckList.ENCCells.Clear();
                foreach (var group in cells.GroupBy(c => c.CellName))
                {
                    var enc = group.FirstOrDefault(c => c.Product != null && c.Product.ID == (long)preferred) ?? group.First();
                    var item = ProductCheckList.FirstOrDefault(i => i.IsENC && i.ShortName == enc.CellName);
                    if (item != null)
                    {
                        item.ProductID = enc.ID;
                        item.Supplier = enc.DataServer;
                        item.OnBoardStatus = ProductCheckList.StatusOf(enc);
                        enc.CheckListItem = item;
                    }
                    ProductCheckList.ENCCells.Add(enc);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        // --- storage

        /// <summary>
        /// Saves the plan in the plan database. markModified stamps the revision time; sync lets
        /// the other stations know (OnSync).
        /// </summary>
        public void SaveToDB(bool markModified = false, bool sync = true)
        {
            try
            {
                if (markModified)
                    RevisionControl.ModifiedDateTime = DateTime.Now;

                DBManager.Manager.SavePlan(this);
                deletedRoutes.Clear();
                if (sync)
                    OnSync?.Invoke();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Saves a plan received from another station without sending it back.
        /// </summary>
        public void SaveToDBWithoutQuameroSync()
        {
            SaveToDB(false, false);
        }

        /// <summary>
        /// Makes the stored plan with this ID the current plan; its chart cells are looked up in
        /// the chart database when one is given.
        /// </summary>
        public static VoyagePlan LoadVoyagePlan(long id, IENCSQLDBManager encDB)
        {
            var plan = DBManager.Manager.LoadPlan(id);
            if (plan != null)
            {
                if (encDB != null)
                {
                    foreach (var item in plan.ProductCheckList.Where(i => i.IsENC && i.ProductID != 0))
                    {
                        var enc = encDB.LookUpENCEntity(item.ProductID);
                        if (enc != null)
                        {
                            enc.CheckListItem = item;
                            plan.ProductCheckList.ENCCells.Add(enc);
                        }
                    }
                }
                CurrentPlan = plan;
            }
            return plan;
        }

        /// <summary>
        /// The plan as UTF-8 XML, as sent to other stations.
        /// </summary>
        public byte[] GetData()
        {
            return Encoding.UTF8.GetBytes(AsString());
        }

        /// <summary>
        /// Takes over the content of a plan written by GetData (or WriteToStream).
        /// </summary>
        public override void ReadFromStream(Stream fs)
        {
            var read = (VoyagePlan)new XmlSerializer(typeof(VoyagePlan)).Deserialize(fs);
            ID = read.ID;
            Name = read.Name;
            AllRoutes = read.AllRoutes;
            PlanOverview = read.PlanOverview;
            Annotations = read.Annotations;
            Lines = read.Lines;
            DangerLines = read.DangerLines;
            ParallelIndexLines = read.ParallelIndexLines;
            PositionLines = read.PositionLines;
            LogBook = read.LogBook;
            ProductCheckList = read.ProductCheckList;
            AppraisalPhaseChecklist = read.AppraisalPhaseChecklist;
            PlanningPhaseChecklist = read.PlanningPhaseChecklist;
            RevisionControl = read.RevisionControl;
            Relink();
        }

        /// <summary>
        /// Gives the objects read from XML their owners back (which XML does not keep).
        /// </summary>
        internal void Relink()
        {
            foreach (Route route in AllRoutes)
            {
                route.RouteCollection = AllRoutes;
                foreach (RoutePoint point in route.RoutePoints)
                    point.Route = route;
                route.Modified = false;
                route.OnGetMinDepthAnnotation = GetMinDepthAnnotationPoint;
                route.CalcSquat = p => CreateSquatCalculation().CalcSquat(p);
            }
            foreach (Line line in Lines)
            {
                line.LineCollection = Lines;
                line.LinePoints = line.LinePoints;
            }
            foreach (AnnotationPoint point in Annotations)
                point.Annotations = Annotations;
        }
    }
}
