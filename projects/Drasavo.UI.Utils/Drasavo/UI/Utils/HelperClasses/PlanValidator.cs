/*
 * Checks the current voyage plan's primary route against charts and mariner objects, and turns
 * each hit into an annotation on the plan. RunValidation() handles the whole route in a fixed
 * order: clear old checks, find the ENC cells along each leg, test the cells, test the mariner
 * objects, find publications, apply tide predictions, then save the plan.
 * RunValidation(RoutePoint) re-checks only the legs around one point, on a background task. Each
 * leg's IsLegValidated flag decides whether it is cleared and re-tested. Results go through one
 * shared AnnotationWriter on the WPF dispatcher thread, and progress is reported through the
 * Progress event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.VoyagePlan;
using System.Web;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using System.Threading.Tasks;
using System.ComponentModel;
using Drasavo.Data.IHO;
using Drasavo.IO.Spatial;
using Drasavo.Data.Query;
using Drasavo.Data.General;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.S57ENCProvider;
using System.Windows;
using System.Windows.Threading;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S101;
using XMLtoSHP;
using Quamero.Media;
using Drasavo.ADPSDK;
using Drasavo.ADPSDK;

namespace Drasavo.UI.Utils.HelperClasses
{
	/// <summary>
	/// Keeps per-run state in protected fields, so one instance should run one validation at a
	/// time. Only the single-point path takes a lock.
	/// </summary>
	public class PlanValidator
	{
		protected IPlanValitorSettings Settings;
		protected ENCManager ENCManager = null;
		protected AbstractSQLDBManager SQLiteDBManager;

		protected AnnotationWriter writer;
		/// <summary>
		/// Number of cells started during a run; validator_CellTesting divides it by
		/// validationCount to get a percentage.
		/// </summary>
		protected int validationProgress;
		protected int validationCount;
		/// <summary>
		/// Adds up the validator's WarningsCount each time a cell starts testing; both run paths
		/// reset it to zero first.
		/// </summary>
		protected int warningsCount;
		/// <summary>
		/// Copy of the plan's checklist ENC cells, taken in RunValidation. UpdateResults clears it
		/// on its first call, so DoUpdateRouteValidation fires once per run. By then the filter
		/// loop in RunValidationTestOnCells has already copied the cells it needs.
		/// </summary>
		protected List<IS57ENC> cellsToValidate;
		/// <summary>
		/// Makes single-point validations queued through Task.Run wait for each other, because they
		/// share the counters and the product checklist.
		/// </summary>
		private readonly object singlePointValidationLock = new object();

		/// <summary>
		/// A leg is re-checked automatically by RunValidation(RoutePoint) only when its
		/// NextDistToGo is below this value; longer legs are left for a full run.
		/// </summary>
		public int MaxAutoCalculateLegLength = 500;
		public PlanValidator(ICellModelLoader cellDataModelLoader, ENCManager encManager, AbstractSQLDBManager sqLiteDBManager, IPlanValitorSettings settings, KMLLayerProvider NavWarningsLayerProvider = null, KMLLayerProvider ModuLayerProvider = null)
		{
			ENCManager = encManager;
			SQLiteDBManager = sqLiteDBManager;
			Settings = settings;

			// The writer is built once here with the safety contour read at construction time, and
			// every GenerateResults call reuses it.
			writer = new AnnotationWriter(cellDataModelLoader, ENCManager.ENCOptions.SAFETY_CONTOUR, Settings);
		}

		public delegate void ReportProgress(ProgressChangedEventArgs e);

		public event ReportProgress Progress;

		/// <summary>
		/// Forwards progress to Progress subscribers; with no subscribers the call does nothing.
		/// </summary>
		public void ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (Progress != null)
			{
				Progress(e);
			}
		}

		/// <summary>
		/// Called BEFORE validation begins
		/// </summary>
		public Action OnBeginValidation { get; set; }

		public Action OnUpdateResults { get; set; }

		/// <summary>
		/// Reports progress as legNumber*100/legCount using integer division, so leg 3 of 8 gives
		/// 300/8 = 37. Any exception here, such as a main route with zero legs, leaves the
		/// percentage at 0.
		/// </summary>
		protected void UpdateResults(int legNumber, string msg)
		{
			var percentage = 0;
			try
			{
				 var legCount = VoyagePlan.CurrentPlan.AllRoutes.MainRoute.Count;
				percentage = (legNumber * 100) / legCount;
			}
			catch { }
			ProgressChanged(this, new ProgressChangedEventArgs(percentage, msg));

			//if there are cells to validate then run an update of the ENC cells
			if (cellsToValidate != null && cellsToValidate.Count > 0)
			{
				// Only the first call after RunValidation finds the list non-empty, so the
				// route-validation refresh runs once rather than once per leg.
				cellsToValidate.Clear();
				ENCManager.DoUpdateRouteValidation();
			}

			var PrimaryRoute = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();
			if (PrimaryRoute != null)
			{
				// Re-sorts all annotations along the primary route after each leg's results are
				// added, so they stay in route order.
				VoyagePlan.CurrentPlan.Annotations.OrderByRoute(PrimaryRoute.AsGPPoints(false));
			}
		}

		/// <summary>
		/// Deletes the automatic annotations for one leg. Annotations and lines that are not
		/// deleted lose their link to the leg: their sorting index is reset to 0, so the next run
		/// of this leg does not clear them.
		/// </summary>
		protected void ClearResults(int leg)
		{
			VoyagePlan.CurrentPlan.Annotations.Clear(a => a.IsAutomatic && a.SortingIndex == leg);

            //clear sorting index from "environmental forecast" points
            foreach (var a in VoyagePlan.CurrentPlan.Annotations.Where(a => a.SortingIndex == leg))
			{
				a.SortingIndex = 0;
			}

			//clear sorting index from lines
			foreach (var l in VoyagePlan.CurrentPlan.Lines.Where(l => l.SortIndex == leg))
			{
				l.SortIndex = 0;
			}
		}

		/// <summary>
		/// The order matters. The ENC search must fill ProductChecklistENCCells before
		/// cellsToValidate is copied from it, and publications are added afterwards so their
		/// ShortName check sees the ENC entries.
		/// </summary>
		public virtual void RunValidation()
		{
			if (OnBeginValidation != null)
			{
				OnBeginValidation();
			}

			ENCManager.ClearRouteValidation();
			VoyagePlan.CurrentPlan.ProductCheckList.Clear();
			VoyagePlan.CurrentPlan.ProductCheckList.LegCheckList.Clear();

			ProgressChanged(this, new ProgressChangedEventArgs(0, "Finding ENC"));
			// The query proximity is changed only for FindVoyageENC and then restored.
			// FindVoyageENC catches its own exceptions, so the restore line is always reached.
			var currentQueryProx = SQLiteDBManager.ENCQueryProximity;
			if (VoyagePlan.RouteValidationOptions != null)
			{
				SQLiteDBManager.ENCQueryProximity = VoyagePlan.RouteValidationOptions.ENCQueryProximity;
			}

			FindVoyageENC(ProductTypeEnum.IHO_S57);
			SQLiteDBManager.ENCQueryProximity = currentQueryProx;

			// Copied into a new list so that clearing it in UpdateResults leaves the plan's
			// checklist untouched.
			cellsToValidate = new List<IS57ENC>(VoyagePlan.CurrentPlan.ProductChecklistENCCells);
			validationProgress = 0;
			warningsCount = 0;
			// If neither ENC nor AIO checks are enabled, both the cell test and the mariner-object
			// test are skipped. Publications, tides and saving still run.
			if (Settings.RouteValidationCheckENC || Settings.RouteValidationCheckAIO)
			{
				string progressMsg = "Checking ";
				if (Settings.RouteValidationCheckENC && Settings.RouteValidationCheckAIO)
				{
					progressMsg += "ENC/AIO";
				}
				else if (Settings.RouteValidationCheckENC)
				{
					progressMsg += "ENC";
				}
				else if (Settings.RouteValidationCheckAIO)
				{
					progressMsg += "AIO";
				}
				progressMsg += " warnings";
				ProgressChanged(this, new ProgressChangedEventArgs(0, progressMsg));
				RunValidationTestOnCells();
				RunValidationMarinerObjects();
			}

			FindVoyagePublications();
			VoyagePlan.CurrentPlan.PlanOverview.SafetyContour = ENCManager.ENCOptions.SAFETY_CONTOUR;

			//Update the Currents and Tides on the current route
			try
			{

				TotalTideQuery tq = new TotalTideQuery();
				// The prediction window is widened by six hours on each side, from ETD minus 6h to
				// ETA plus 6h.
				StationQueryResults stationQueryResult = tq.PredictForRoute(VoyagePlan.CurrentPlan.AllRoutes.MainRoute, VoyagePlan.CurrentPlan.PlanOverview.ETD.Subtract(new TimeSpan(6, 0, 0)), VoyagePlan.CurrentPlan.PlanOverview.ETA.AddHours(6), 50d);//results are limited to 50 predictions within the time bounds

				if (stationQueryResult.Predictions != null && stationQueryResult.Details != null)//add additional checking to make sure we don't pass  a null
				{
					tq.ApplyPredictionToRoute(stationQueryResult, VoyagePlan.CurrentPlan.AllRoutes.MainRoute);
				}
			}
			catch (Exception ex)
			{
				// A failure in the tide step goes to ExceptionHandler and does not stop the plan
				// from being saved below.
				ExceptionHandler exp = new ExceptionHandler(ex);
			}
			VoyagePlan.CurrentPlan.SaveToDB();
		}

        /// <summary>
        /// Adds all s57 cells intersecting the primary route, with their intersection details, to the product checklist
        /// </summary>
        protected void FindVoyageENC(ProductTypeEnum preferred = ProductTypeEnum.IHO_S57)
		{
			// Each route point is paired with its next point to form one leg segment; the last
			// point has no next point and adds nothing. Entity IDs are deduplicated across all
			// legs, so a cell crossing several legs is added to the checklist once, against the
			// first leg it meets. With no primary route, route is null and the resulting exception
			// goes to ExceptionHandler, leaving the checklist as it was.
			HashSet<Int64> foundObjects = new HashSet<Int64>();
			try
			{
                var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();

				foreach (var routepoint in route.RoutePoints)
				{
					var lineP = new List<GPoint>();
					lineP.Add(routepoint.Point);
					if (routepoint.NextRoutePoint != null)
					{
						lineP.Add(routepoint.NextRoutePoint.Point);
					}

					if (lineP.Count > 1)
					{
						var itemsFound = SQLiteDBManager.IntersectsLine(lineP, (int)preferred);
						foreach (var entityID in itemsFound)
						{
							if (!foundObjects.Contains(entityID))
							{
								foundObjects.Add(entityID);
								var item = SQLiteDBManager.LookUpENCEntity(entityID);
								VoyagePlan.CurrentPlan.ProductCheckList.Add(item, routepoint);
							}
						}
                    }
				}

				VoyagePlan.CurrentPlan.UpdateProductChecklist(SQLiteDBManager, preferred);//attempt to ensure files loaded on same leg are all from same cell
			}
			catch (Exception exp)
			{
				ExceptionHandler exe = new ExceptionHandler(exp);
			}
		}

		/// <summary>
		/// Works like the other overload but over the given points only, and also returns the cells
		/// it added. IDs are deduplicated only within this call. If an exception occurs, the cells
		/// found before it are still returned.
		/// </summary>
		protected List<IS57ENC> FindVoyageENC(List<RoutePoint> routePointList, ProductTypeEnum preferred = ProductTypeEnum.IHO_S57)
		{
			List<IS57ENC> foundCells = new List<IS57ENC>();
			try
			{
				HashSet<Int64> foundObjects = new HashSet<Int64>();
				foreach (var routepoint in routePointList)
				{
					var lineP = new List<GPoint>();
					lineP.Add(routepoint.Point);
					if (routepoint.NextRoutePoint != null)
					{
						lineP.Add(routepoint.NextRoutePoint.Point);
					}

					if (lineP.Count > 1)
					{
						var itemsFound = SQLiteDBManager.IntersectsLine(lineP, (int)preferred);
						foreach (var entityID in itemsFound)
						{
							if (!foundObjects.Contains(entityID))
							{
								foundObjects.Add(entityID);
								var item = SQLiteDBManager.LookUpENCEntity(entityID);
								foundCells.Add(item);
								VoyagePlan.CurrentPlan.ProductCheckList.Add(item, routepoint);
							}
						}
					}
				}

				VoyagePlan.CurrentPlan.UpdateProductChecklist(SQLiteDBManager, preferred);//attempt to ensure files loaded on same leg are all from same cell
			}
			catch (Exception exp)
			{
				ExceptionHandler exe = new ExceptionHandler(exp);
			}

			return foundCells;
		}

		/// <summary>
		/// Looks up catalogue publications along each leg. A publication is skipped if any
		/// checklist entry, ENC or publication, already has the same ShortName.
		/// </summary>
		protected void FindVoyagePublications()
		{
			try
			{
                var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();

				HashSet<Int64> foundObjects = new HashSet<Int64>();
				foreach (var routepoint in route.RoutePoints)
				{
					var lineP = new List<GPoint>();
					lineP.Add(routepoint.Point);
					if (routepoint.NextRoutePoint != null)
					{
						lineP.Add(routepoint.NextRoutePoint.Point);
					}

					if (lineP.Count > 1)
					{
						var itemsFound = XMLtoSHP.BELRITIAProductCatalogueManager.TheBELRITIAProductCatalogueManager.IntersectsLine(lineP);
						foreach (var publication in itemsFound)
						{
							if (VoyagePlan.CurrentPlan.ProductCheckList.Where(x => x.ShortName == publication.ShortName).Count() == 0)
							{
								VoyagePlan.CurrentPlan.ProductCheckList.Add(publication, routepoint);
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				ExceptionHandler exe = new ExceptionHandler(exp);
			}
		}

		/// <summary>
		/// Picks the cells in cellsToValidate whose product name matches exactly (case-sensitive).
		/// The result is empty once UpdateResults has cleared the list.
		/// </summary>
		protected List<IS57ENC> GetUpdateList(string strProduct)
		{
			List<IS57ENC> updateList = new List<IS57ENC>();
			foreach (var cell in cellsToValidate)
			{
				if (string.Equals(cell.Product.Name, strProduct))
				{
					updateList.Add(cell);
				}
			}

			return updateList;
		}

		protected void RunValidationTestOnCells()
		{
			var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();
			if (route == null)
			{
				ProgressChanged(this, new ProgressChangedEventArgs(100, "No primary route found"));
				return;
			}

			// validationCount is the divisor for the cell-testing percentage. With 4 cells and 5
			// route points it becomes 4*5-1 = 19; with two route points or fewer it stays at the
			// cell count.
			validationCount = VoyagePlan.CurrentPlan.ProductChecklistENCCells.Count;
			if (route.RoutePoints.Count() > 2)
			{
				validationCount = (validationCount * route.RoutePoints.Count()) - 1;
			}


			List<IS57ENC> validationCells = new List<IS57ENC>();
			//first remove any cells marked as not onboard OR the aio if aio checks are disabled
			foreach (var is57ENC in cellsToValidate)
			{
				if (!is57ENC.IsOnBoard)
				{
					ProgressChanged(this, new ProgressChangedEventArgs(0, "Skipping cell " + is57ENC.CellName + ": not on board"));
					continue;
				}

				// The cell named GB800001 is kept only when AIO checks are enabled. Every other
				// on-board cell is kept only when ENC checks are enabled.
				if ("GB800001".Equals(is57ENC.CellName))
				{
					if (Settings.RouteValidationCheckAIO)
					{
						validationCells.Add(is57ENC);
					}

					continue;
				}

				if (Settings.RouteValidationCheckENC)
				{
					validationCells.Add(is57ENC);
				}
			}


			// Only legs not yet validated are cleared and re-tested, and afterwards every leg is
			// marked validated, including the final point, which has no outgoing leg.
			foreach (var startOfLeg in route.RoutePoints)
			{
				if (startOfLeg.IsLegValidated == false)
				{
					ClearResults(startOfLeg.Number);
					CheckRouteAgainstENC(startOfLeg, validationCells);
				}

				startOfLeg.IsLegValidated = true;
			}
		}

		/// <summary>
		/// Static, so this one label set is shared by every PlanValidator instance.
		/// </summary>
		internal static HashSet<GeoObjectLabel> aio = new HashSet<GeoObjectLabel>() { (GeoObjectLabel)121386, (GeoObjectLabel)21384, (GeoObjectLabel)21386, (GeoObjectLabel)21385 };

		/// <summary>
		/// Builds a fresh planning-mode ENCValidator for one leg. A leg with no next point, or with
		/// zero great-circle length, is not tested at all; includedCells then stays empty and no
		/// results are generated for it.
		/// </summary>
		protected void CheckRouteAgainstENC(RoutePoint startOfLeg, IEnumerable<IS57ENC> searchCells)
		{
			var validator = new ENCValidator(SQLiteDBManager, ENCManager.ModelCache, GlobeData.Projection, ENCValidator.ValidationMode.Planning);
			validator.SetRouteZoneClipQuery(VoyagePlan.GetRouteZone);

			List<IS57ENC> includedCells = new List<IS57ENC>();
			try
			{
				if (startOfLeg.NextRoutePoint != null && startOfLeg.GCDistTo(startOfLeg.NextRoutePoint) > 0)
				{
					var first = startOfLeg.Point;
					var second = startOfLeg.NextRoutePoint.Point;

					// Only the search cells that contain the leg from first to second are handed
					// to the validator and later turned into results.
					includedCells = Drasavo.Data.Query.CellClipper.FilteredCellsContaining(searchCells.ToList(), first, second);
					validator.AddCells(includedCells);
					validator.AddAIOReferences(includedCells);

					// The track fed to the validator depends on the leg type. A great-circle leg
					// with radius 0, or the route's first leg, uses its two end points. Any other
					// great-circle leg uses its wheel-over points plus the end point. A loxodrome
					// leg uses the split points from GCSplitWayPointsTo plus the end point.
					if (startOfLeg.CalculationType == CalculationType.GreatCircle)
					{
						// GC: add start and finish only - no need for wheerover point
						if (startOfLeg.Radius == 0)
						{
							validator.AddRoutePoints(new GPoint[] { startOfLeg.Point, startOfLeg.NextRoutePoint.Point });
						}
						else
						{
							// only a problem with GC model if leg is the start of the route or radius is 0
							if (startOfLeg.PreviousRoutePoint == null)
							{
                                validator.AddRoutePoints(new GPoint[] { startOfLeg.Point, startOfLeg.NextRoutePoint.Point });
                            }
                            else
							{
								// leg before must be loxo and no radius so add start and finish
								List<GPoint> points = startOfLeg.GetWheelOverPoints(validator.Projection);
								points.Add(startOfLeg.NextRoutePoint.Point);
								validator.AddRoutePoints(points);
							}
						}
					}
					else
					{
						// loxo: split the route into straight lines
						List<GPoint> points = startOfLeg.GCSplitWayPointsTo(startOfLeg.NextRoutePoint, 10).Select(geog => geog.Point).ToList();
						points.Add(startOfLeg.NextRoutePoint.Point);
						validator.AddRoutePoints(points);
					}

					validator.MarinersSafetyContour = ENCManager.ENCOptions.SAFETY_CONTOUR;
					validator.ProximityLimit = startOfLeg.CrossTrackLimit;
					// The handlers are attached just for this ValidateRoute call and removed in
					// the finally block, even if validation throws.
					validator.CellTesting += validator_CellTesting;
					validator.CellTested += validator_CellTested;
					validator.ValidateRoute();

					// Under-keel clearance runs on the dispatcher thread and uses all the search
					// cells, not only the included ones. On the final leg it is also computed at
					// the route's last point.
					Application.Current.Dispatcher.Invoke(new Action(() =>
						{
							validator.calculateUnderKeelClearance(searchCells.ToList(), startOfLeg, VoyagePlan.CurrentPlan.PlanOverview.Draft, PlanOverview.VesselBeam);
							if (startOfLeg.NextRoutePoint.NextRoutePoint == null)
							{
								validator.calculateUnderKeelClearance(searchCells.ToList(), startOfLeg.NextRoutePoint, VoyagePlan.CurrentPlan.PlanOverview.Draft, PlanOverview.VesselBeam);
							}
						}));
				}
			}
			catch (Exception exp)
			{
				ExceptionHandler ex = new ExceptionHandler(exp);
			}
			finally
			{
				validator.CellTesting -= validator_CellTesting;
				validator.CellTested -= validator_CellTested;
			}

			// Results are filtered, then turned into annotations cell by cell; a failure on one
			// cell is handled and the remaining cells are still processed.
			validator.FilterResults(true);

			foreach (var cell in includedCells)
			{
				try
				{
					var result = validator.ResultsForCell(cell);
					GenerateResults(startOfLeg, cell, result);
				}
				catch (Exception exp)
				{
					ExceptionHandler ex = new ExceptionHandler(exp);
				}
			}
		}

		/// <summary>
		/// Tests every leg of the primary route against mariner objects, whatever its
		/// IsLegValidated flag.
		/// </summary>
		protected void RunValidationMarinerObjects()
		{
			var route = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary).FirstOrDefault();
			if (route != null)
			{
				foreach (var startOfLeg in route.RoutePoints)//for now do all legs, need to look future implementation of differential changes
				{
					CheckAgainstMarinerObjects(startOfLeg);
				}
			}
		}

		/// <summary>
		/// Unlike the ENC path, no end point is added after the wheel-over or split points. When
		/// there is no next point, ValidateRoute still runs, with no route points.
		/// </summary>
		void CheckAgainstMarinerObjects(RoutePoint startOfLeg)
		{
			try
			{
				var validator = new MarinerObjectsValidator(VoyagePlan.CurrentPlan, new MercatorProjection());
				validator.ProximityLimit = startOfLeg.CrossTrackLimit;

				// NextRoutePoint can be null if deleting last waypoint in a route
				if (startOfLeg.NextRoutePoint != null)
				{
					// Just push the start and end points, since this is just straight lines and there's no optimization to be borrowed from the WheelSimulator
					// Assuming that is true for now, otherwise GC methods will need to be checked
					if (startOfLeg.CalculationType == CalculationType.GreatCircle)
					{
						if (startOfLeg.Radius == 0)
						{
							validator.AddRoutePoints(new GPoint[] { startOfLeg.Point, startOfLeg.NextRoutePoint.Point });
						}
						else
						{
							validator.AddRoutePoints(startOfLeg.GetWheelOverPoints(validator.Projection));
						}
					}
					else
					{
						IEnumerable<GPoint> points = startOfLeg.GCSplitWayPointsTo(startOfLeg.NextRoutePoint, 10).Select(geog => geog.Point);
						validator.AddRoutePoints(points);
					}
				}

				validator.ValidateRoute();

				// Stamping the leg number on each result lets ClearResults find and remove these
				// results on the next run of this leg.
				foreach (var result in validator.AnnotationPointResults)
				{
					result.SortingIndex = startOfLeg.Number;
				}

				foreach (var line in validator.LineResults)
				{
					line.SortIndex = startOfLeg.Number;
					try
					{
						// A line number missing from the dictionary throws; that is handled per
						// line, so the other lines are still annotated.
						var result = validator.LineResultsDictionary[line.Number];
						GenerateResults(line, result);
					}
					catch (Exception exp)
					{
						ExceptionHandler ex = new ExceptionHandler(exp);
					}
				}
			}
			catch (Exception exp)
			{
				ExceptionHandler ex = new ExceptionHandler(exp);
			}
		}

		/// <summary>
		/// Runs on the dispatcher thread and annotates the line with only the first pair in the
		/// set; an empty set adds nothing. The using block calls Dispose on the shared writer when
		/// the batch ends.
		/// </summary>
		protected void GenerateResults(Line line, HashSet<PointPair> pointPairList)
		{
			Application.Current.Dispatcher.Invoke((Action<Line, HashSet<PointPair>>)delegate (Line arg1, HashSet<PointPair> arg2)
			{
				using (writer)
				{
					var first = arg2.FirstOrDefault();
					if (first != null)
					{
						writer.AddAnnotation(
							arg1,
							first
						);
					}
				}
			}, line, pointPairList);
		}

		/// <summary>
		/// Public entry point that lets outside callers feed cell-validator results through the
		/// same annotation path.
		/// </summary>
		public void GenerateCellValidatorResults(IDataSetDiscovery ds, Dictionary<ICellFeature, HashSet<PointPair>> results, RoutePoint startOfLeg)
		{
			GenerateResults(startOfLeg, ds, results);
		}

		/// <summary>
		/// Runs synchronously on the dispatcher thread. It turns one cell's feature hits into
		/// annotations for a leg, then calls UpdateResults, even when warnings is null.
		/// </summary>
		protected void GenerateResults(RoutePoint startOfLeg, IDataSetDiscovery ds, Dictionary<ICellFeature, HashSet<PointPair>> results)
		{
			Application.Current.Dispatcher.Invoke((Action<Dictionary<ICellFeature, HashSet<PointPair>>, int>)delegate (Dictionary<ICellFeature, HashSet<PointPair>> warnings, int legNumber)
				{
					string strStatus = string.Format("Leg {0} complete.", legNumber);
					string path = "";

					if (ds is IS57ENC)
					{
						// The product folder is looked up only for S-57 cells; for any other data
						// set, path stays empty.
						path = SQLiteDBManager.VolumeLoader.GetProductFolder((ProductTypeEnum)(int)(ds as IS57ENC).Product.ID);
					}

					if (warnings != null)
					{
						using (writer)
						{
							foreach (var pair in warnings)
							{
								// Each key is matched against the feature types in this order, and
								// the first match wins. Keys of any other type add nothing. Only
								// plain Feature hits are also highlighted.
								if (pair.Key is Feature)
								{
									var feature = pair.Key as Feature;
									// For label 129 features, each hit point is matched to the
									// feature's nearest coordinate by planar distance. For a hit
									// at (0,0) with coordinates (3,4,z12) and (1,1,z8), the
									// distances are 5 and 1.41, so the second is chosen. It is
									// annotated only if its z (8) is at most the safety contour,
									// for example 10.
									if ((int)feature.GeoObjectLabel == 129)
									{
										foreach (PointPair tPair in pair.Value)//ensure valid sounding is annotated
										{
											GPoint tPoint = tPair.This;
											GPoint3 nearestsoundingPoint = feature.IsLocatedBy[0].spatial.CoordinateList3D.FirstOrDefault();
											double xsep = tPoint.x - nearestsoundingPoint.x;
											double ysep = tPoint.y - nearestsoundingPoint.y;
											double minseperation = Math.Sqrt((xsep * xsep) + (ysep * ysep));
											foreach (var cord in feature.IsLocatedBy[0].spatial.CoordinateList3D)
											{
												double xseps = tPoint.x - cord.x;
												double yseps = tPoint.y - cord.y;
												double curseperation = Math.Sqrt((xseps * xseps) + (yseps * yseps));
												if (curseperation < minseperation)
												{
													nearestsoundingPoint = cord;
													minseperation = curseperation;
												}
											}
											if (nearestsoundingPoint.z <= ENCManager.ENCOptions.SAFETY_CONTOUR)//SKIP ANNOTATIONS FOR SOUNDINGS GREATER THAN SAFETY CONTOUR VALUE
											{
												List<PointPair> pairList = new List<PointPair>();
												GPoint thisPoint = new GPoint(nearestsoundingPoint.x, nearestsoundingPoint.y);
												PointPair point = new PointPair(thisPoint, null);
												pairList.Add(point);
												writer.AddAnnotation(
													ds,
													feature,
													pairList,
													path,
													startOfLeg.Number
												);
												ENCManager.RouteValidationHighlight(feature, thisPoint);
											}
										}

										continue;
									}

									// Other Feature hits are annotated with all their point pairs,
									// and the first pair's point is highlighted.
									writer.AddAnnotation(
										ds,
										feature,
										pair.Value,
										path,
										startOfLeg.Number
									);

									PointPair selected = pair.Value.FirstOrDefault();

									ENCManager.RouteValidationHighlight(feature, selected.This);
								}
								else if (pair.Key is S101Feature)
								{
									var feature = pair.Key as S101Feature;
									writer.AddAnnotation(
										ds,
										feature,
										pair.Value,
										path,
										startOfLeg.Number
									);
								}
								else if (pair.Key is GridFeature)
								{
									var feature = pair.Key as GridFeature;
									writer.AddAnnotation(
											ds,
											feature,
											pair.Value,
											path,
											startOfLeg.Number
										);
								}
								else if (pair.Key is IGMLFeature)
								{
									var feature = pair.Key as IGMLFeature;
									writer.AddAnnotation(
											ds,
											feature,
											pair.Value,
											path,
											startOfLeg.Number
										);
								}
								else if (pair.Key is MinValueFeature)
								{
									var feature = pair.Key as MinValueFeature;
									writer.AddAnnotation(
											ds,
											feature,
											pair.Value,
											path,
											startOfLeg.Number
										);
								}
							}
						}
					}

					UpdateResults(legNumber, strStatus);
				}, results, startOfLeg.Number);
		}

		/// <summary>
		/// Each cell start counts toward the percentage: the 5th cell out of 19 gives 500/19 = 26.
		/// Any exception, including a validationCount of zero, is swallowed so reporting never
		/// interrupts validation.
		/// </summary>
		protected void validator_CellTesting(object sender, CellTestArgs args)
		{
			try
			{
				var validator = (ENCValidator)sender;
				warningsCount += validator.WarningsCount;
				validationProgress++;
				int percentage = (validationProgress * 100) / validationCount;
				string strTitle = string.Format("Testing {0}.", args.cell.CellName);
				ProgressChanged(this, new ProgressChangedEventArgs(percentage, strTitle));
			}
			catch { }
		}

		protected void validator_CellTested(object sender, CellTestArgs args)
		{
		}

		/// <summary>
		/// Run validation on a single routepoint in the current plan
		/// </summary>
		/// <param name="routePoint"></param>
		public int RunValidation(RoutePoint routePoint)
		{
			var thread = Task.Run(() =>
			{
				lock (singlePointValidationLock)
				{
				//want to test the legs that send to/from the point of interest
				List<RoutePoint> pointsOfInterst = new List<RoutePoint>();

				//test the point of interest and leg that leads too it, if applicable
				if (routePoint.PreviousRoutePoint != null && !routePoint.PreviousRoutePoint.IsLegValidated)
				{
					if (routePoint.PreviousRoutePoint.NextDistToGo < MaxAutoCalculateLegLength)
					{
						pointsOfInterst.Add(routePoint.PreviousRoutePoint);
					}
				}
				else if (routePoint.PreviousRoutePoint != null && routePoint.NextRoutePoint == null && routePoint.PreviousRoutePoint.NextDistToGo < MaxAutoCalculateLegLength)
				{
					routePoint.PreviousRoutePoint.IsLegValidated = false;
					pointsOfInterst.Add(routePoint.PreviousRoutePoint);
				}

				pointsOfInterst.Add(routePoint);

				//test the point of interest and leg that sends from it, if applicable
				if (routePoint.NextRoutePoint != null && !routePoint.NextRoutePoint.IsLegValidated)
				{
					if (routePoint.NextDistToGo < MaxAutoCalculateLegLength)
					{
						pointsOfInterst.Add(routePoint.NextRoutePoint);
					}
				}
				else if (routePoint.NextRoutePoint != null && !routePoint.NextRoutePoint.IsLegValidated && routePoint.NextDistToGo < MaxAutoCalculateLegLength)
				{
					pointsOfInterst.Add(routePoint.NextRoutePoint);
				}

				// With only routePoint collected, nothing is re-checked. Otherwise its checklist
				// entries are replaced by a fresh ENC search over the collected legs. Mariner
				// objects, publications, tides and saving are not run on this path.
				if (pointsOfInterst.Count > 1)
				{
					VoyagePlan.CurrentPlan.ProductCheckList.RemoveAll(routePoint);

					ProgressChanged(this, new ProgressChangedEventArgs(0, "Finding ENC"));

					var foundCells = this.FindVoyageENC(pointsOfInterst);

					validationProgress = 0;
					warningsCount = 0;
					if (Settings.RouteValidationCheckENC || Settings.RouteValidationCheckAIO)
					{
						string progressMsg = "Checking ";
						if (Settings.RouteValidationCheckENC && Settings.RouteValidationCheckAIO)
						{
							progressMsg += "ENC/AIO";
						}
						else if (Settings.RouteValidationCheckENC)
						{
							progressMsg += "ENC";
						}
						else if (Settings.RouteValidationCheckAIO)
						{
							progressMsg += "AIO";
						}
						progressMsg += " warnings";
						ProgressChanged(this, new ProgressChangedEventArgs(0, progressMsg));
						RunValidationTestOnCells(foundCells, pointsOfInterst);
					}
				}
				}
			}).ContinueWith((x) =>{
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
				}));
			});

			return 0;
		}

		/// <summary>
		/// The parameter hides the cellsToValidate field, which is left untouched. validationCount
		/// here is just the cell count, with no multiplication by route points. A null or empty
		/// point list returns before anything changes.
		/// </summary>
		private void RunValidationTestOnCells(List<IS57ENC> cellsToValidate, List<RoutePoint> routePointList)
		{
			if (routePointList == null || routePointList.Count() == 0)
			{
				return;
			}

			validationCount = cellsToValidate.Count;

			List<IS57ENC> validationCells = new List<IS57ENC>();
			//first remove any cells marked as not onboard OR the aio if aio checks are disabled
			foreach (var is57ENC in cellsToValidate)
			{
				if (!is57ENC.IsOnBoard)
				{
					ProgressChanged(this, new ProgressChangedEventArgs(0, "Skipping cell " + is57ENC.CellName + ": not on board"));
					continue;
				}

				if ("GB800001".Equals(is57ENC.CellName))
				{
					if (Settings.RouteValidationCheckAIO)
					{
						validationCells.Add(is57ENC);
					}

					continue;
				}

				if (Settings.RouteValidationCheckENC)
				{
					validationCells.Add(is57ENC);
				}
			}

			// Same leg loop as the full run, but limited to the given points: each unvalidated leg
			// is cleared, re-tested and then marked validated.
			foreach (var startOfLeg in routePointList)
			{
				if (startOfLeg.IsLegValidated == false)
				{
					ClearResults(startOfLeg.Number);
					CheckRouteAgainstENC(startOfLeg, validationCells);
				}

				startOfLeg.IsLegValidated = true;
			}
		}
	}
}
