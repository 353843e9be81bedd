/*
 * Turns validation annotations into per-dataset lists of flagged chart features, builds a
 * corridor-shaped clip path along a route, and sorts the flagged features into danger and warning
 * areas, lines and points for drawing. Process drives it on a background task: it clears all
 * state, resolves each annotation to a cell and feature and records its position in Results, and
 * unions one corridor polygon per route leg plus a joining triangle per turn into clipPath. It
 * then buckets features by alert priority and geometry and raises UpdateResults. Every collection
 * and the clip path are instance state, emptied and refilled on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quamero.Data.IHO.Model;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.General;
using Drasavo.Data.Query;
using Quamero.Data.S101;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System.Data;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Quamero.Data.IHO;

namespace Quamero.Data.S100
{
	/// <summary>
	/// The dictionaries exposed by the properties are the same instances Process clears and refills
	/// on a worker thread, so a reader during a run sees them partly filled.
	/// </summary>
	public class CellValidationResultsHelper
	{
		#region Fields

		/// <summary>
		/// Per dataset, each flagged feature maps to the set of annotation positions that reported
		/// it; every PointPair stored here has both ends set to the same annotation point.
		/// </summary>
		private Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results;
		private readonly IProjection projection;
		private readonly ICellModelLoader cellDataModelLoader;
		/// <summary>
		/// Corner lists of each leg corridor, in the order sideP1, p1P2, p2P3, sideP2;
		/// CreateSafetyZone appends one per leg and GenerateSafetyZone reads consecutive pairs to
		/// fill the gap at each turn.
		/// </summary>
		private List<List<GPoint>> MonitorAreas = new List<List<GPoint>>();
		/// <summary>
		/// The six bucket dictionaries are keyed by cell and filled only by
		/// GatherResultsByAlertType, after Results is complete.
		/// </summary>
		private Dictionary<S100_DatasetDiscovery, HashSet<Shape>> dangerAreas = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
		private Dictionary<S100_DatasetDiscovery, HashSet<Shape>> dangerLines = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
		private Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> dangerPoints = new Dictionary<S100_DatasetDiscovery, HashSet<GPoint>>();
		private Dictionary<S100_DatasetDiscovery, HashSet<Shape>> warningAreas = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
		private Dictionary<S100_DatasetDiscovery, HashSet<Shape>> warningLines = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
		private Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> warningPoints = new Dictionary<S100_DatasetDiscovery, HashSet<GPoint>>();

		/// <summary>
		/// Reset and rebuilt by every CreateSafetyZone call, which returns this same object, so the
		/// returned path must be consumed before the next leg is built; AddSafetyZone unions it at
		/// once.
		/// </summary>
		private readonly SKPath monitorRegionPath = new SKPath();
		/// <summary>
		/// Replaced by the result of each union rather than modified, and reset by Clear at the
		/// start of every run.
		/// </summary>
		private SKPath clipPath = new SKPath();

		#endregion

		#region Constructors

		public CellValidationResultsHelper(IProjection projection, ICellModelLoader cellDataModelLoader)
		{
			this.projection = projection;
			results = new Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>();
			this.cellDataModelLoader = cellDataModelLoader;
		}

		#endregion

		#region Properties

		public Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> Results
		{
			get { return results; }
		}

		public IProjection Projection
		{
			get { return projection; }
		}

		public ICellModelLoader CellDataModelLoader
		{
			get { return cellDataModelLoader; }
		}

		public OnUpdateResults UpdateResults
		{
			get;
			set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns false without starting any work when ClipPath is null; otherwise awaits the
		/// whole pipeline and returns true, even if building the safety zone failed inside.
		/// </summary>
		public async Task<bool> Process(Annotations annotations, Route route)
		{
			if (ClipPath == null)
			{
				return false;
			}
			await Task.Run(() =>
			{
				// Clear must run first, because GatherResultsByAlertType uses Dictionary.Add per
				// cell and would throw on a cell key left over from the previous run.
				Clear();
				foreach (AnnotationPoint annotationPoint in annotations)
				{
					GenerateResultsFromAnnotationPoint(annotationPoint);
				}
				// The zone is built after all annotations are resolved, and grouping needs Results
				// complete, so these steps cannot be reordered.
				GenerateSafetyZone(route);
				GatherResultsByAlertType();
				// The callback runs on the worker thread inside Task.Run, not on the caller's
				// context.
				UpdateResults?.Invoke(route, Results);
			});
			return true;
		}

		public SKPath ClipPath
		{
			get { return clipPath; }
		}

		/// <summary>
		/// Each paint factory returns a new SKPaint; it is disposable and the caller owns it.
		/// </summary>
		public SKPaint CreateAlarmPen()
		{
			return new SKPaint()
			{
				Color = SKColors.Red,
				IsStroke = true,
				StrokeWidth = 3.0f
			};
		}

		public SKPaint CreateAlarmBrush()
		{
			return new SKPaint()
			{
				Color = SKColors.Red.WithAlpha(80.GetAlpha()),
				IsStroke = false
			};
		}

		public SKPaint CreateWarningOuterPen()
		{
			return new SKPaint()
			{
				Color = SKColors.Black,
				IsStroke = true,
				StrokeWidth = 6.0f
			};
		}

		/// <summary>
		/// This pen is half the width of the outer pen (3 against 6), so stroking the outer pen and
		/// then this one over it gives a yellow line with black edges.
		/// </summary>
		public SKPaint CreateIWarningInnerPen()
		{
			return new SKPaint()
			{
				Color = SKColors.Yellow,
				IsStroke = true,
				StrokeWidth = 3.0f
			};
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<Shape>> DangerAreas
		{
			get { return dangerAreas; }
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<Shape>> DangerLines
		{
			get { return dangerLines; }
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> DangerPoints
		{
			get { return dangerPoints; }
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<Shape>> WarningAreas
		{
			get { return warningAreas; }
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<Shape>> WarningLines
		{
			get { return warningLines; }
		}

		public Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> WarningPoints
		{
			get { return warningPoints; }
		}

		/// <summary>
		/// Datasets are visited in ascending MinimumDisplayScale order. Each feature is tested
		/// against both S101Feature and Feature; a feature matching neither gets no bucket entry
		/// but stays in Results.
		/// </summary>
		private void GatherResultsByAlertType()
		{
			if (Results != null)
			{
				foreach (var item in Results.Keys.OrderBy(ds => ((S100_DatasetDiscovery)ds).DataCoverage.MinimumDisplayScale).ToList())
				{
					if (item is S100_DatasetDiscovery cell)
					{
						dangerAreas.Add(cell, new HashSet<Shape>());
						dangerLines.Add(cell, new HashSet<Shape>());
						dangerPoints.Add(cell, new HashSet<GPoint>());
						warningAreas.Add(cell, new HashSet<Shape>());
						warningLines.Add(cell, new HashSet<Shape>());
						warningPoints.Add(cell, new HashSet<GPoint>());

						foreach (var f in Results[cell].Keys)
						{
							if (f is S101Feature s101Feature)
							{
								GroupS101CellFeatures(cell, s101Feature);
							}
							if (f is Feature s57Feature)
							{
								GroupS57CellFeatures(cell, s57Feature);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Anything whose priority is not Danger lands in the warning buckets. Areas keep only
		/// their first shape, lines keep every shape, and points and meta features keep only the
		/// first point of the first shape, so a feature with no shapes or points throws here; other
		/// primitives are ignored.
		/// </summary>
		private void GroupS57CellFeatures(S100_DatasetDiscovery cell, Feature s57Feature)
		{
			var alertPriority = CellValidator.GetAlertPriority(s57Feature);
			var shapes = s57Feature.Shapes;
			var geometricPrimitive = s57Feature.GeometricPrimitive;
			switch (geometricPrimitive)
			{
				case Data.IHO.GeometricPrimitive.Area:
					if (alertPriority == AlertPriority.Danger)
					{
						dangerAreas[cell].Add(shapes[0]);
					}
					else
					{
						warningAreas[cell].Add(shapes[0]);
					}

					break;
				case Data.IHO.GeometricPrimitive.Line:
					if (alertPriority == AlertPriority.Danger)
					{
						foreach (var shape in shapes)
						{
							dangerLines[cell].Add(shape);
						}
					}
					else
					{
						foreach (var shape in shapes)
						{
							warningLines[cell].Add(shape);
						}
					}
					break;
				case Data.IHO.GeometricPrimitive.Point:
				case Data.IHO.GeometricPrimitive.Meta:
					if (alertPriority == AlertPriority.Danger)
					{
						dangerPoints[cell].Add(shapes[0].Points[0]);
					}
					else
					{
						warningPoints[cell].Add(shapes[0].Points[0]);
					}
					break;
			}
		}

		/// <summary>
		/// Features without a Shape are skipped entirely; each S101 feature contributes exactly one
		/// shape, or its first point for point and meta primitives.
		/// </summary>
		private void GroupS101CellFeatures(S100_DatasetDiscovery cell, S101Feature s101Feature)
		{
			var alertPriority = CellValidator.GetAlertPriority(s101Feature);
			var shape = s101Feature.Shape;
			if (shape != null)
			{
				switch (s101Feature.GeometricPrimitive)
				{
					case Data.S101.GeometricPrimitive.Surface:
						if (alertPriority == AlertPriority.Danger)
						{
							dangerAreas[cell].Add(shape);
						}
						else
						{
							warningAreas[cell].Add(shape);
						}
						break;
					case Data.S101.GeometricPrimitive.Curve:
						if (alertPriority == AlertPriority.Danger)
						{
							dangerLines[cell].Add(shape);
						}
						else
						{
							warningLines[cell].Add(shape);
						}
						break;
					case Data.S101.GeometricPrimitive.Point:
					case Data.S101.GeometricPrimitive.Meta:
						if (alertPriority == AlertPriority.Danger)
						{
							dangerPoints[cell].Add(shape.Points[0]);
						}
						else
						{
							warningPoints[cell].Add(shape.Points[0]);
						}
						break;
				}
			}
		}

		/// <summary>
		/// A route of n waypoints gives n-1 leg corridors, each using the cross-track limit of the
		/// leg's starting waypoint; zero or one waypoint adds nothing. For example, three waypoints
		/// give two corridors and one joining triangle.
		/// </summary>
		private void GenerateSafetyZone(Route route)
		{
			try
			{
				var monitorAreas = new List<SKPoint[]>();
				for (int i = 0; i < route.Count; i++)
				{
					if (i > 0)
					{
						var startLeg = route[i - 1].Point;
						var endLeg = route[i].Point;
						this.AddSafetyZone(startLeg, endLeg, route[i - 1].CrossTrackLimit);
					}
				}

				// Each consecutive corridor pair gets a triangle bridging the gap at the shared
				// waypoint. If the next corridor's first corner lies inside the current corridor's
				// bounding box, the turn is treated as a bend: the triangle runs from the midpoint
				// of the current far edge to its right far corner and the next corridor's last
				// corner, instead of from the left far corner to the midpoint and the next first
				// corner.
				for (int l = 0; l < MonitorAreas.Count - 1; l++)
				{
					var current = MonitorAreas[l];
					var next = MonitorAreas[l + 1];
					var nextFirst = next[0];
					var nextLast = next[3];
					GPoint start;
					bool bend = false;
					if (GBounds.Calcbounds(current).Contains(nextFirst))
					{
						start = nextLast;
						bend = true;
					}
					else
					{
						start = nextFirst;
					}
					var pt1 = PointAdapter.Convert(Projection.Project(current[1]));
					var pt2 = PointAdapter.Convert(Projection.Project(current[2]));
					var pt3 = PointAdapter.Convert(Projection.Project(start));
					// current[1] and current[2] are the two far corners of the current leg, so
					// this midpoint lies near the shared waypoint in screen space.
					var mid = new SKPoint((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
					SKPoint[] pts = new SKPoint[3];
					if (bend)
					{
						pts[0] = mid;
						pts[1] = pt2;
					}
					else
					{
						pts[0] = pt1;
						pts[1] = mid;
					}
					pts[2] = pt3;
					monitorAreas.Add(pts);
				}
				foreach (var monitor in monitorAreas)
				{
					using (var path = new SKPath())
					{
						path.AddPoly(monitor);
						// The joining triangles are unioned after all corridors, so they only fill
						// gaps around the already-merged legs.
						clipPath = clipPath.Op(path, SKPathOp.Union);
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is handed to ExceptionHandler and swallowed, so Process still goes
				// on to group results with whatever clip path was built up to the failure.
				new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Empties the existing instances instead of replacing them, so references obtained through
		/// the properties remain valid but see empty contents.
		/// </summary>
		private void Clear()
		{
			ClipPath.Reset();
			Results.Clear();
			MonitorAreas.Clear();
			DangerAreas.Clear();
			DangerLines.Clear();
			DangerPoints.Clear();
			warningAreas.Clear();
			WarningLines.Clear();
			WarningPoints.Clear();
		}

		/// <summary>
		/// Dispatches on FeatureType compared with type names. An unknown type, an unresolved cell,
		/// a missing data model or an unmatched feature identifier drops the annotation silently.
		/// </summary>
		private void GenerateResultsFromAnnotationPoint(AnnotationPoint annotationPoint)
		{
			if (annotationPoint != null)
			{
				var featureType = annotationPoint.FeatureType;
				var fid = annotationPoint.FeatureID;

				S100_DatasetDiscovery cell = null;
				IFeature featureObject = null;
				GridFeature s10xGridFeature = null;
				MinValueFeature minValueFeature = null;
				if (string.Equals(featureType, nameof(S101Feature)))
				{
					cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-101", annotationPoint.CellName);
					var cellDataModel = CellDataModelLoader.GetModel(cell) as S101ENCDataModel;
					if (cellDataModel != null)
					{
						// Scans every feature in the model and takes the first whose Identifier
						// equals the annotation's FeatureID.
						featureObject = cellDataModel.Features.Values.Where(f => f.Identifier == fid)?.FirstOrDefault();
					}
				}
				else if (string.Equals(featureType, nameof(Feature)))
				{
					// S57 cells are looked up first, with CM93 as the fallback for the same cell
					// name.
					cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S57", annotationPoint.CellName);
					if (cell == null)
					{
						cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("CM93", annotationPoint.CellName);
					}
					var cellDataModel = CellDataModelLoader.GetModel(cell) as IHOENCDataModel;
					if (cellDataModel != null)
					{
						featureObject = cellDataModel.FindFeatureObject(fid);
					}
				}
				else if (string.Equals(featureType, nameof(WaterLevelAdjustmentS102Feature)))
				{
					cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-102", annotationPoint.CellName);
					// Grid features are not looked up in a model but built from the annotation
					// itself, with FeatureID cast to int.
					s10xGridFeature = new WaterLevelAdjustmentS102Feature(annotationPoint.CellName, (int)annotationPoint.FeatureID, annotationPoint)
					{
						Value = annotationPoint.Value,
						DisplayText = annotationPoint.DisplayText
					};
				}
				else if (string.Equals(featureType, nameof(WaterLevelAdjustmentS104Feature)))
				{
					cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-104", annotationPoint.CellName);
					s10xGridFeature = new WaterLevelAdjustmentS104Feature(annotationPoint.CellName, (int)annotationPoint.FeatureID, annotationPoint)
					{
						Value = annotationPoint.Value,
						DisplayText = annotationPoint.DisplayText
					};
				}
				else if (string.Equals(featureType, nameof(WaterCurrentSampleS111Feature)))
				{
					cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-111", annotationPoint.CellName);
					s10xGridFeature = new WaterCurrentSampleS111Feature(annotationPoint.CellName, (int)annotationPoint.FeatureID, annotationPoint)
					{
						Value = annotationPoint.Value,
						DisplayText = annotationPoint.DisplayText
					};
				}
				else if (string.Equals(featureType, nameof(MinValueFeature)))
				{
					var cellName = annotationPoint.CellName;
					minValueFeature = new MinValueFeature
					{
						CellName = cellName,
						Value = annotationPoint.Value,
						DisplayText = annotationPoint.DisplayText,
						GeogPosition = new GeogPosition(annotationPoint.Point)
					};
					// The product is chosen by a marker in DisplayText; if it contains neither
					// "S57" nor "S101", cell stays null and the annotation is dropped.
					if (minValueFeature.DisplayText.Contains("S57"))
					{
						cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S57", annotationPoint.CellName);
					}
					else if (minValueFeature.DisplayText.Contains("S101"))
					{
						cell = CellDataModelLoader.S100_DatabaseManager.FindProductByCellName("S-101", annotationPoint.CellName);
					}
				}

				// The three blocks below share one pattern: create the cell's feature map on first
				// sight, otherwise append the point to the feature's existing set or start a new
				// one. Model features are shared instances, so repeated hits accumulate points;
				// grid and min-value features are new objects per annotation, so merging depends
				// on their own equality.
				if (cell != null)
				{
					if (featureObject != null)
					{
						if (!Results.ContainsKey(cell))
						{
							var fr = new Dictionary<ICellFeature, HashSet<PointPair>>();
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							var p = new HashSet<PointPair>();
							p.Add(point);
							fr.Add(featureObject, p);
							Results.Add(cell, fr);
						}
						else
						{
							Dictionary<ICellFeature, HashSet<PointPair>> existingFeature = Results[cell];
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							HashSet<PointPair> points = null;
							if (existingFeature.TryGetValue(featureObject, out HashSet<PointPair> existingPoints))
							{
								existingPoints.Add(point);
							}
							else
							{
								points = new HashSet<PointPair>();
								points.Add(point);
								existingFeature[featureObject] = points;
							}
						}
					}
					if (s10xGridFeature != null)
					{
						if (!Results.ContainsKey(cell))
						{
							var fr = new Dictionary<ICellFeature, HashSet<PointPair>>();
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							var p = new HashSet<PointPair>();
							p.Add(point);
							fr.Add(s10xGridFeature, p);
							Results.Add(cell, fr);
						}
						else
						{
							Dictionary<ICellFeature, HashSet<PointPair>> existingFeature = Results[cell];
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							HashSet<PointPair> points = null;
							if (existingFeature.TryGetValue(s10xGridFeature, out HashSet<PointPair> existingPoints))
							{
								existingPoints.Add(point);
							}
							else
							{
								points = new HashSet<PointPair>();
								points.Add(point);
								existingFeature[s10xGridFeature] = points;
							}
						}
					}
					if (minValueFeature != null)
					{
						if (!Results.ContainsKey(cell))
						{
							var fr = new Dictionary<ICellFeature, HashSet<PointPair>>();
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							var p = new HashSet<PointPair>();
							p.Add(point);
							fr.Add(minValueFeature, p);
							Results.Add(cell, fr);
						}
						else
						{
							Dictionary<ICellFeature, HashSet<PointPair>> existingFeature = Results[cell];
							PointPair point = new PointPair(annotationPoint.Point, annotationPoint.Point);
							HashSet<PointPair> points = null;
							if (existingFeature.TryGetValue(minValueFeature, out HashSet<PointPair> existingPoints))
							{
								existingPoints.Add(point);
							}
							else
							{
								points = new HashSet<PointPair>();
								points.Add(point);
								existingFeature[minValueFeature] = points;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Generate polygon path of a cell
		/// </summary>
		public SKPath CreatePathFromDataSetDiscovery(S100_DatasetDiscovery item)
		{
			// Projects each coverage vertex to screen coordinates and adds them as one closed
			// polygon; the returned path is new and owned by the caller.
			SKPath path = new SKPath();
			SKPoint[] skpoints;
			var points = GM_Point.CreatePointsFromLineString(item.DataCoverage.LineString);
			skpoints = new SKPoint[points.Count];
			int i = 0;
			foreach (var point in points)
			{
				skpoints[i] = PointAdapter.Convert(Projection.Project(point.GPoint));
				i++;
			}
			path.AddPoly(skpoints);
			return path;
		}

		private GPoint OffsetBy(GeogPosition basePt, double m, double bearing)
		{
			// The distance arrives in metres and is converted to kilometres for the rhumb-line
			// destination, e.g. 500 m becomes 0.5 km.
			return GeogPosition.RLDestinationKM(basePt, bearing, m / 1000, false).Point;
		}

		/// <summary>
		/// The default limit of 500 metres applies only when the caller omits it;
		/// GenerateSafetyZone always passes the waypoint's CrossTrackLimit.
		/// </summary>
		private void AddSafetyZone(GPoint startLeg, GPoint endLeg, double proximityLimit = 500)
		{
			SKPath path = CreateSafetyZone(startLeg, endLeg, proximityLimit);
			this.clipPath = ClipPath.Op(path, SKPathOp.Union);
		}

		/// <summary>
		/// Builds the leg corridor along the rhumb line from start to end. Side points lie
		/// proximityLimit metres to each side, at course+270 and course+90; for a course of 0 that
		/// is due west and due east. Each side point is then carried the full leg distance along
		/// the course to give the far corners.
		/// </summary>
		private SKPath CreateSafetyZone(GPoint startLeg, GPoint endLeg, double proximityLimit = 500, bool buildIntersection = true)
		{
			monitorRegionPath.Reset();
			GeogPosition posStart = new GeogPosition(startLeg);
			GeogPosition posEnd = new GeogPosition(endLeg);
			double crs = posStart.RLCourseTo(posEnd);
			double dis = posStart.RLDistToKM(posEnd) * 1000;
			GPoint pt0 = Projection.Project(posStart.Point);
			monitorRegionPath.MoveTo(PointAdapter.Convert(pt0));
			// The bearing is not normalised, so a course of 120 gives 390, which is passed to the
			// destination calculation as is.
			var angle = 270 + crs;
			var sideP1 = OffsetBy(posStart, proximityLimit, angle);
			System.Numerics.Vector2 pt1 = PointAdapter.ConvertToVector2(Projection.Project(sideP1));
			monitorRegionPath.LineTo(pt1.X, pt1.Y);
			var p1P2 = OffsetBy(new GeogPosition(sideP1), dis, crs);
			System.Numerics.Vector2 pt2 = PointAdapter.ConvertToVector2(Projection.Project(p1P2));

			var sideP2 = OffsetBy(posStart, proximityLimit, angle + 180);

			var p2P3 = OffsetBy(new GeogPosition(sideP2), dis, crs);
			System.Numerics.Vector2 pt3 = PointAdapter.ConvertToVector2(Projection.Project(p2P3));
			// The outline runs start, left side, far left, far right, right side; the leg's start
			// point is one vertex, so the polygon has five vertices.
			monitorRegionPath.LineTo(pt2.X, pt2.Y);
			monitorRegionPath.LineTo(pt3.X, pt3.Y);

			System.Numerics.Vector2 pt4 = PointAdapter.ConvertToVector2(Projection.Project(sideP2));
			monitorRegionPath.LineTo(pt4.X, pt4.Y);
			if (buildIntersection)
			{
				// Only the four corners are recorded, not the start point, which is why
				// GenerateSafetyZone can index them as 0 to 3.
				MonitorAreas.Add(new List<GPoint>() { sideP1, p1P2, p2P3, sideP2 });
			}
			return monitorRegionPath;
		}

		#endregion
	}
}
