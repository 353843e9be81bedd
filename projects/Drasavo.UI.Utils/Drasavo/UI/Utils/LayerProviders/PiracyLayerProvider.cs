/*
 * Shows reported piracy attacks and high-risk zones as two globe layers, and matches attacks
 * against the legs of the main voyage route. The constructor stores itself as the static Provider
 * and creates both layers hidden. Setting IsVisible to true reads the attack file and builds one
 * circle and one icon for each attack, then adds the high-risk polygons. Setting it to false
 * clears both layers. SafetyDistance is shared state: it sizes every circle and is also the
 * distance RouteCheck uses. RouteCheck finds attacks only after a load has filled PiracyAttacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.Spatial;
using Drasavo.OEM.DataModel;
using Drasavo.RoutingDB;
using GlobeViewer = Quamero.SkiaUI.Utils.GlobeViewer;
using RouteHelper = Drasavo.RoutingDB.RouteHelper;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.WPF;
using SkiaSharp;

namespace Drasavo.UI.Utils.LayerProviders
{
	public class PiracyLayerProvider : LayerProviderBase, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Holds the most recently constructed instance, because each constructor call overwrites
		/// it.
		/// </summary>
		private static PiracyLayerProvider provider;

		private GlobeObjectPresenter highRiskZonePresenter;

		public static PiracyLayerProvider Provider => provider;

		public GlobeData GlobeData { get; private set; }

		public GlobeData.Layer HighRiskZoneLayer { get; private set; }

		private float safetyDistance = 100f;

		public float SafetyDistance
		{
			get
			{
				return safetyDistance;
			}
			set
			{
				safetyDistance = value;
				// Resizes the circles already on the layer. Collections built by later loads read
				// the new value through the getter.
				foreach (GlobeData.PointCollection point in base.Layer.Points)
				{
					PiracyLayerPresenter piracyLayerPresenter = (PiracyLayerPresenter)point.Presenter;
					if (piracyLayerPresenter != null)
					{
						piracyLayerPresenter.Radius = value;
					}
				}
				// The event is raised under the name DisplayRadius, not SafetyDistance.
				NotifyPropertyChanged("DisplayRadius");
			}
		}

		public bool IsVisible
		{
			get
			{
				return base.Layer.Visible;
			}
			set
			{
				base.Layer.Visible = value;
				HighRiskZoneLayer.Visible = value;
				if (value)
				{
					// The file is read again every time the layers are shown, so changes on disk
					// appear after the layers are hidden and shown again.
					string fileName = Path.Combine(AppConfig.Current.RootDataFolder, PiracyConstants.csPiracyFolderName, PiracyConstants.csPiracyFileName);
					LoadFromFile(fileName);
				}
                else
                {
					// Hiding discards all points, images and polygons, and the next show rebuilds
					// them from the file.
					base.Layer.Reset();
					HighRiskZoneLayer.Reset();
				}
                NotifyPropertyChanged("IsVisible");
			}
		}

		/// <summary>
		/// Both layers copy this scale range when AddLayers creates them. Changing these fields
		/// afterwards does not affect layers that already exist.
		/// </summary>
		protected int minViewScale;

		protected int maxViewScale = 1000000000;

		public PiracyAttackCollection PiracyAttacks { get; set; }

		public PiracyLayerProvider(GlobeViewer globeViewer)
			: base(globeViewer)
		{
			base.GlobeViewer = globeViewer;
			GlobeData = base.GlobeViewer.GlobeController.TheGlobe;
			provider = this;
			AddLayers();
		}

		public void MapViewTheme_ActiveThemeChanged(string newTheme)
		{
		}

		/// <summary>
		/// Returns the attacks within SafetyDistance of each leg, keyed by the leg number minus
		/// one. Every leg gets an entry, even when its set is empty. The result is an empty
		/// dictionary when no attacks are loaded.
		/// </summary>
		public Dictionary<int, HashSet<PiracyAttack>> RouteCheck()
		{
			Dictionary<int, HashSet<PiracyAttack>> attacksByLeg = new Dictionary<int, HashSet<PiracyAttack>>();
			if (PiracyAttacks != null)
			{
                bool startSegment = true;
                GPoint segmentStart = default(GPoint);
				GPoint segmentEnd = default(GPoint);
				// Trace: leg 1 with points A,B is checked as segments [A,A] and [A,B]. A following
				// leg 2 holding only C is checked as [B,C]. A leg 2 holding C,D is checked as
				// [C,C] and [C,D], so the stretch from B to C is not tested.
				Dictionary<int, List<GPoint>> legPoints = VoyagePlan.CurrentPlan.AllRoutes.MainRoute.AsLegGPPoints();
				foreach (int key in legPoints.Keys)
				{
					int legIndex = key - 1;
					List<GPoint> legPointList = legPoints[key];
					attacksByLeg[legIndex] = new HashSet<PiracyAttack>();
					if (legPointList.Count > 1)
					{
						// startSegment is set again only for legs with two or more points. A
						// single-point leg is then paired with the last point of the previous leg.
						startSegment = true;
					}
					foreach (GPoint legPoint in legPointList)
					{
						if (startSegment)
						{
							// The first point of a fresh leg is paired with itself, which makes a
							// zero-length segment that tests nearness to that single point.
							segmentEnd = legPoint;
							startSegment = false;
						}
						segmentStart = segmentEnd;
						segmentEnd = legPoint;
						GPoint[] points = new GPoint[2]
						{
							segmentStart,
							segmentEnd
						};
						foreach (PiracyAttack attack in PiracyAttacks)
						{
							if (new GeogPosition(attack.Latitude, attack.Longitude, true).ProximityCheck(points, SafetyDistance))
							{
								// The set keeps an attack once per leg, even when it lies near
								// several segments of that leg.
								attacksByLeg[legIndex].Add(attack);
							}
						}
					}
				}
			}
			return attacksByLeg;
		}

		public override void AddLayers()
		{
			// Both layers start hidden, and the IsVisible setter shows and hides them together.
			HighRiskZoneLayer = new GlobeData.Layer("HighRiskLayer")
			{
				ViewScaleMin = minViewScale,
				ViewScaleMax = maxViewScale,
				Visible = false
			};
			GlobeData.AddLayer(HighRiskZoneLayer);
			base.Layer = new GlobeData.Layer("PiracyLayer")
			{
				ViewScaleMin = minViewScale,
				ViewScaleMax = maxViewScale,
				Visible = false
			};
			GlobeData.AddLayer(base.Layer);
		}

		/// <summary>
		/// Keywords are checked in a fixed order and the first match wins. For example, "Attempted
		/// Boarded" gives RED because Boarded is tested first. A type that matches no keyword also
		/// falls back to RED.
		/// </summary>
		private string GetImageFileName(string attackType)
		{
			if (attackType.Contains("Boarded"))
			{
				return PiracyIcon.RED;
			}
			if (attackType.Contains("Attempted"))
			{
				return PiracyIcon.ORANGE;
			}
			if (attackType.Contains("Approached"))
			{
				return PiracyIcon.YELLOW;
			}
			if (attackType.Contains("Suspicious"))
			{
				return PiracyIcon.PURPLE;
			}
			if (attackType.Contains("Miscellaneous"))
			{
				return PiracyIcon.GREEN;
			}
			return PiracyIcon.RED;
		}

		/// <summary>
		/// Boarded and unmatched types use DNGHL, and the other four keywords use DNGHL1.
		/// </summary>
		private SKPaint GetBrush(string attackType)
		{
			SKPaint brush;
			if (attackType.Contains("Boarded"))
			{
				brush = ENCTheme.Brush(S52Brush.DNGHL).Invoke();
			}
			else if (attackType.Contains("Attempted"))
			{
				brush = ENCTheme.Brush(S52Brush.DNGHL1).Invoke();
			}
			else if (attackType.Contains("Approached"))
			{
				brush = ENCTheme.Brush(S52Brush.DNGHL1).Invoke();
			}
			else if (attackType.Contains("Suspicious"))
			{
				brush = ENCTheme.Brush(S52Brush.DNGHL1).Invoke();
			}
			else if (attackType.Contains("Miscellaneous"))
			{
				brush = ENCTheme.Brush(S52Brush.DNGHL1).Invoke();
			}
            else
            {
				brush = ENCTheme.Brush(S52Brush.DNGHL).Invoke();
			}
			// The colour is passed through AddAlphaTo with 20, and the paint is set to fill only,
			// so each circle is drawn as a filled area.
			brush.Color = MediaConverter.AddAlphaTo(brush.Color, 20);
			brush.IsStroke = false;
			return brush;
		}

		/// <summary>
		/// Clears both layers but leaves the Visible flags unchanged.
		/// </summary>
		public void FreeMemory()
		{
			base.Layer.Reset();
			HighRiskZoneLayer.Reset();
		}

		public void LoadFromFile(string fileName)
		{
			// When the file is missing, the previous attacks and points are kept, but the polygons
			// are still added.
			if (File.Exists(fileName))
			{
				try
				{
					PiracyAttacks = new PiracyAttackCollection();
					PiracyAttacks.LoadFromFile(fileName);
					// Icons are decoded again on every load and are keyed by the names in
					// PiracyIcon.LIST.
					Dictionary<string, SKBitmap> icons = LoadPiracyIcons();
					PiracyPointCollection piracyPointCollection = null;
					base.Layer.Reset();
					foreach (IPiracyattack piracyAttack in PiracyAttacks)
					{
						List<GlobeData.TextPoint> textPoints = new List<GlobeData.TextPoint>();
						GlobeData.TextPoint textPoint = new GlobeData.TextPoint((float)piracyAttack.Latitude, (float)piracyAttack.Longitude)
						{
							DataContext = piracyAttack
						};
						textPoints.Add(textPoint);
						// Attacks with no number or no type are not drawn, but they stay in
						// PiracyAttacks and still count in RouteCheck.
						if (piracyAttack.AttackNumber != null && piracyAttack.AttackType != null)
						{
							textPoint.Text = piracyAttack.AttackNumber;
							// Each attack gets its own collection with a single point, so each
							// circle has its own presenter and brush.
							piracyPointCollection = new PiracyPointCollection(piracyAttack.AttackNumber, textPoints, SafetyDistance);
							PiracyLayerPresenter piracyLayerPresenter = new PiracyLayerPresenter(SafetyDistance);
							piracyLayerPresenter.SKPaint = GetBrush(piracyAttack.AttackType);
							piracyPointCollection.Presenter = piracyLayerPresenter;
							piracyPointCollection.ProcessIndividually = true;
							base.Layer.AddPoints(piracyPointCollection);
							string imageFileName = GetImageFileName(piracyAttack.AttackType);
							// An icon name that is not in the dictionary throws here. The catch
							// below then ends the load, and the attacks already added stay on the
							// layer.
							SKBitmap image = icons[imageFileName];
							GlobeData.Image theImage = new GlobeData.Image(new ImageInfo(imageFileName, textPoint.Projected))
							{
								DataContext = piracyAttack,
								TextPoint = textPoint
							};
							base.Layer.AddImage(theImage, new SkiaGlobeImagePresenter(image));
						}
					}
				}
				catch (Exception ex)
				{
					// The exception is handed to ExceptionHandler and not rethrown, so the
					// polygons are still loaded afterwards.
					ExceptionHandler exceptionHandler = new ExceptionHandler(ex);
				}
			}
			LoadHighRiskPolygons();
		}

		private Dictionary<string, SKBitmap> LoadPiracyIcons()
		{
			Assembly assembly = GetType().GetTypeInfo().Assembly;
			Dictionary<string, SKBitmap> icons = new Dictionary<string, SKBitmap>();
			foreach (string iconName in PiracyIcon.LIST)
			{
				SKBitmap value;
				// Single throws unless exactly one resource name ends with the icon name.
				string manifestResourceName = assembly.GetManifestResourceNames().Single((string str) => str.EndsWith(iconName));
				using (Stream manifestResourceStream = assembly.GetManifestResourceStream(manifestResourceName))
				{
					value = SKBitmap.Decode(manifestResourceStream);
				}
				icons.Add(iconName, value);
			}
			return icons;
		}

		private void LoadHighRiskPolygons()
		{
			// Every zone is filled with the DNGHL paint and outlined with a 2-pixel stroke in the
			// same colour. One presenter is shared by all polygons.
			SKPaint dangerBrush = ENCTheme.Brush(S52Brush.DNGHL).Invoke();
			SKPaint outlinePen = new SKPaint
			{
				Color = dangerBrush.Color,
				IsStroke = true,
				StrokeWidth = 2f
			};
			highRiskZonePresenter = new SkiaGlobeObjectPresenter(dangerBrush, outlinePen);
			MercatorProjection mercatorProjection = new MercatorProjection();
            foreach (List<IO.Spatial.GPoint> highRiskTester in RouteHelper.HighRiskTesters)
			{
				LineBuilder lineBuilder = new LineBuilder();
				foreach (IO.Spatial.GPoint mercatorPoint in highRiskTester)
				{
					// The tester points are stored in Mercator coordinates and are deprojected
					// before use. The result's y is passed before its x.
					IO.Spatial.GPoint geogPoint = mercatorProjection.Deproject(mercatorPoint);
					lineBuilder.AddPoint(geogPoint.y, geogPoint.x);
				}
				// Bounds are computed only after every point has been added.
				lineBuilder.ComputeBounds();
				GlobeData.Polygon polygon = new GlobeData.Polygon(new GlobeData.Line(lineBuilder));
				polygon.Presenter = highRiskZonePresenter;
				HighRiskZoneLayer.AddPolygon(polygon);
			}
		}
	}
}
