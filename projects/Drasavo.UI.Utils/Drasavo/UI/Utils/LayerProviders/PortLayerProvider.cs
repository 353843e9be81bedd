/*
 * Loads the port list from a CSV resource embedded in this assembly, turns each row into PortInfo
 * objects and groups them by port size class. It then builds five globe layers whose scale ranges
 * decide which size class shows at which zoom. AddLayers appends these layers and InsertAt places
 * them at a given position; both first remove the layers built earlier. SetPortRoutePoint and
 * GetPortPosition find a port by name and may snap its position to the nearest pilot station.
 * Theme changes swap each icon between its day and night bitmap and refresh the label paint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quamero.Data.IHO;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.Utils.S100;
using Drasavo.Data;
using SkiaSharp;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.Data.VoyagePlan;
using Path = System.IO.Path;
using Size = Drasavo.Data.Size;

namespace Drasavo.UI.Utils.LayerProviders
{
    public class PortLayerProvider : LayerProviderBase
    {
        private int minViewScale;
        /// <summary>
        /// Set by the most recently constructed provider; LookUp reads PortList through this
        /// property rather than through its own instance.
        /// </summary>
        public static PortLayerProvider Current { get; set; }

        private int maxViewScale = 1000000000;
        private string cslayerName = "PortsLayer";
        /// <summary>
        /// Distinct, name-sorted list built by LookUp on first read; it stays null until then.
        /// </summary>
        private List<PortInfo> lookup;
        //read from .Csv File
        private List<PortInfo> portlist = new List<PortInfo>();
        //fitler port as per different port size
        private List<PortInfo> ports1;
        private List<PortInfo> ports2;
        private List<PortInfo> ports3;
        private List<PortInfo> ports4;
        //All created layers
        private List<Layer> layers = new List<Layer>();
        /// <summary>
        /// Decoded icon bitmaps keyed by file name, so each size and theme pair is loaded once and
        /// shared by every PortInfo that uses it.
        /// </summary>
        private Dictionary<string, SKBitmap> imageCache = new Dictionary<string, SKBitmap>();
        private bool visible = true;
        private GlobeData globeData;
        /// <summary>
        /// Maps the CSV port size class to the icon's pixel size; GetImage falls back to 48 for any
        /// other class.
        /// </summary>
        private static Dictionary<int, int> _portImageSizes = new Dictionary<int, int>()
        {
            { 1, 48 },
            { 2, 32 },
            { 3, 24 },
            { 4, 16 }
        };

        /// <summary>
        /// Theme suffixes appended to the icon file name, e.g. port32A.png for day and port32C.png
        /// for night.
        /// </summary>
        private const string DayTheme = "A"; const string NightTheme = "C";
        private readonly GetENCBrush brushProvider;

        public PortLayerProvider(IS100GlobeViewer globeViewer, GetENCBrush textBrushProvider)
            : base(globeViewer)
        {
            globeData = globeViewer.GlobeController.TheGlobe;
            brushProvider = textBrushProvider;
            Current = this;
            // Theme switches raised through AdornerHelper are routed to ThemeChanged.
            AdornerHelper.OnThemeChange += MapViewTheme_ActiveThemeChanged;
        }
        public void MapViewTheme_ActiveThemeChanged(string theme)
        {
            ThemeChanged(theme);
        }

        public List<PortInfo> LookUp
        {
            get
            {
                // Built from Current's list. Distinct relies on PortInfo.Equals, so all entries
                // sharing a name collapse into the first one added, including the three offset
                // copies Decode makes per row. Once built, the list is never rebuilt, so ports
                // decoded later do not appear in it.
                if (lookup == null)
                {
                    var lookup = from p in Current.PortList
                                 select p;
                    this.lookup = lookup.Distinct().OrderBy(port => port.Name).ToList();
                }
                return lookup;
            }
        }

        public int MinViewScale
        {
            get { return minViewScale; }
            set { minViewScale = value; }
        }

        public int MaxViewScale
        {
            get { return maxViewScale; }
            set { maxViewScale = value; }
        }

        public GlobeData GlobeData
        {
            get { return globeData; }
        }

        public List<Layer> Layers
        {
            get { return layers; }
        }

        public bool IsVisible
        {
            get { return visible; }
            set
            {
                // The stored value is also copied into every layer that BuildLayer creates later.
                visible = value;
                foreach (var layer in Layers)
                    layer.Visible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        public List<PortInfo> PortList
        {
            get { return portlist; }
        }

        public override void AddLayers()
        {
            //clear all existing Layers
            ClearAll();

            // If no resource has this name, GetManifestResourceStream returns null, Decode adds no
            // ports and the layers are built empty.
            string ressourceName = String.Format("Drasavo.UI.Utils.Data.{0}", "Ports.csv");

            Stopwatch watch = new Stopwatch();
            watch.Start();

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ressourceName))
            {
                //decode Ports from csv File
                Decode(stream);

                //Insert now every Port Layers 
                Size size = new Size(24, 24);
                Size size32 = new Size(32, 32);

                Layer layer;
                // Scale bands: size 1 ports are split at 5,000,000 into a 24-unit layer above and
                // a 32-unit layer below; size 2 shows up to 30,000,000, size 3 up to 1,000,000 and
                // size 4 up to 500,000.
                layer = BuildLayer("1", 5000000, 1000000000, Ports1, size);
                GlobeData.AddLayer(layer);
                layer = BuildLayer("1b", 0, 5000000, Ports1, size32);
                GlobeData.AddLayer(layer);
                layer = BuildLayer("2", 0, 30000000, Ports2, size);
                GlobeData.AddLayer(layer);
                layer = BuildLayer("3", 0, 1000000, Ports3, size);
                GlobeData.AddLayer(layer);
                layer = BuildLayer("4", 0, 500000, Ports4, size32);
                GlobeData.AddLayer(layer);
            }
            watch.Stop();
            long ms;
            ms = watch.ElapsedMilliseconds;
        }

        /// <summary>
        /// Loads and builds the layers the same way as AddLayers, but places the five layers at
        /// consecutive positions starting at index. It returns the position of the last inserted
        /// layer, e.g. index 3 puts layers at 3 through 7 and returns 7.
        /// </summary>
        public int InsertAt(int index)
        {
            //clear all existing Layers
            ClearAll();

            string ressourceName = String.Format("Drasavo.UI.Utils.Data.{0}", "Ports.csv");

            Stopwatch watch = new Stopwatch();
            watch.Start();

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ressourceName))
            {
                //decode Ports from csv File
                Decode(stream);

                //Insert now every Port Layers 
                Size size = new Size(24, 24);
                Size size32 = new Size(32, 32);

                Layer layer;
                layer = BuildLayer("1", 5000000, 1000000000, Ports1, size);
                GlobeData.InsertLayer(index, layer);
                layer = BuildLayer("1b", 0, 5000000, Ports1, size32);
                GlobeData.InsertLayer(++index, layer);
                layer = BuildLayer("2", 0, 30000000, Ports2, size);
                GlobeData.InsertLayer(++index, layer);
                layer = BuildLayer("3", 0, 1000000, Ports3, size);
                GlobeData.InsertLayer(++index, layer);
                layer = BuildLayer("4", 0, 500000, Ports4, size32);
                GlobeData.InsertLayer(++index, layer);
            }
            watch.Stop();
            long ms;
            ms = watch.ElapsedMilliseconds;

            return index;
        }
        //Port selected from Port lookup, update/crate route with ports nearest pilot station geoposition
        public void SetPortRoutePoint(Port port)
        {
            // The match here is case-insensitive, unlike the case-sensitive Distinct in LookUp;
            // the first match in name order wins. Nothing happens if no port has that name.
            var p = LookUp.ToList().FirstOrDefault(p => p.Name.Equals(port.Name, StringComparison.OrdinalIgnoreCase));
            if (p != null)
            {
                // rp is the route point to move. When port is the plan's DeparturePort (compared
                // with ==) it is the first point; otherwise it is the last point, but only when
                // the route has more than one point, so the single point of a one-point route is
                // never overwritten for an arrival.
                RoutePoint rp = null;
                // Requires a current plan with a main route; otherwise the route is left as it is.
                if (VoyagePlan.CurrentPlan?.AllRoutes?.MainRoute == null)
                    return;
                //If it is a departure port then it is updating the first point of the route
                if (port == VoyagePlan.CurrentPlan.PlanOverview.DeparturePort)
                {
                    if (VoyagePlan.CurrentPlan != null && VoyagePlan.CurrentPlan.AllRoutes != null && VoyagePlan.CurrentPlan.AllRoutes.MainRoute != null)
                    {
                        rp = VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints.FirstOrDefault();
                    }
                }
                //else it is updating the last point
                else
                {
                    if( VoyagePlan.CurrentPlan.AllRoutes.MainRoute.Count > 1)
                    rp = VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints.Last();
                }
                var pt = new GeogPosition(p.TextPoint.Latitude, p.TextPoint.Longitude, true);
                var nearestPilotPoint = PilotStationLayerProvider.TheProvider.GeogPostions.Nearest(pt);
                // With AtoBUsePilotPoint on, the nearest pilot station replaces the port position
                // unless GCDistTo reports it more than 100 away. With the setting off, the port
                // position is always used.
                if (AppConfig.Current.AtoBUsePilotPoint)
                {
                    if (nearestPilotPoint.GCDistTo(pt) > 100)
                        nearestPilotPoint = pt;
                }
                else
                {
                    nearestPilotPoint = pt;
                }

                if (rp != null)
                {
                    // Edits the existing route point in place rather than adding a new one.
                    rp.Latitude = nearestPilotPoint.Latitude;
                    rp.Longitude = nearestPilotPoint.Longitude;
                }
                //a route with a single point gets the port as its second point
                if (VoyagePlan.CurrentPlan.AllRoutes.MainRoute.Count == 1)
                {
                    // For a one-point route and a departure port, rp was that point and has
                    // already moved, so a second point is appended at the same position. For an
                    // arrival, rp stayed null and the port becomes the second point.
                    VoyagePlan.CurrentPlan.AllRoutes.MainRoute.AddRoutePoint(nearestPilotPoint.Latitude, nearestPilotPoint.Longitude);
                    return;
                }
                //if no route exist then create startup route with two point
                if (VoyagePlan.CurrentPlan.AllRoutes.MainRoute.Count == 0)
                {
                    // An empty route gets two points at the same position.
                    VoyagePlan.CurrentPlan.AllRoutes.MainRoute.AddRoutePoint(nearestPilotPoint.Latitude, nearestPilotPoint.Longitude);
                    VoyagePlan.CurrentPlan.AllRoutes.MainRoute.AddRoutePoint(nearestPilotPoint.Latitude, nearestPilotPoint.Longitude);
                }
            }
        }

        /// <summary>
        /// Applies the same name lookup and pilot-station rule as SetPortRoutePoint but changes no
        /// route. When no port of that name exists, it returns the default-constructed RoutePoint.
        /// </summary>
        public GeogPosition GetPortPosition(PortInfo port)
        {
            GeogPosition moveToGeogPosition = new RoutePoint();

            var p = LookUp.ToList().FirstOrDefault(p => p.Name.Equals(port.Name, StringComparison.OrdinalIgnoreCase));
            if (p != null)
            {
                var pt = new GeogPosition(p.TextPoint.Latitude, p.TextPoint.Longitude, true);
                var nearestPilotPoint = PilotStationLayerProvider.TheProvider.GeogPostions.Nearest(pt);

                if (AppConfig.Current.AtoBUsePilotPoint)
                {
                    if (nearestPilotPoint.GCDistTo(pt) > 100)
                        nearestPilotPoint = pt;
                }
                else
                {
                    nearestPilotPoint = pt;
                }

                moveToGeogPosition = new RoutePoint(nearestPilotPoint.Latitude, nearestPilotPoint.Longitude);
            }

            return moveToGeogPosition;


        }

        #region private methods
        /// <summary>
        /// Walks backwards so that removing from Layers skips no entry, and detaches each layer
        /// from the globe before Reset. portlist and the Ports1–Ports4 lists are left as they are.
        /// </summary>
        private void ClearAll()
        {
            //First clear all Layers from Tree
            for (int i = Layers.Count - 1; i >= 0; i--)
            {
                Layer l = Layers[i];
                GlobeData.RemoveLayer(l);
                Layers.Remove(l);
                l.Reset();
            }
        }

        private Layer BuildLayer(string portSize, int minScale, int maxScale, IEnumerable<PortInfo> ports, Size imageSize)
        {
            // Layer names are "PortsLayer" plus the suffix, e.g. PortsLayer1b.
            Layer layer = new Layer(cslayerName + portSize)
            {
                ViewScaleMin = minScale,
                ViewScaleMax = maxScale,
                Visible = visible
            };
            AddPortsToLayer(layer, ports, imageSize);
            Layers.Add(layer);
            return layer;
        }

        /// <summary>
        /// Columns used: 0 id, 1 and 2 joined with a comma as the name, 5 longitude, 6 latitude, 8
        /// size class, 9 description, 11 dry dock and 13 cargoes. Any exception, such as a short
        /// row or a non-numeric id or size, drops only this copy of the row after it is passed to
        /// ExceptionHandler.
        /// </summary>
        private void AddPort(DataRow row, int offset)
        {
            //Seperator in Ports.csv is ','
            char[] seperator = ",".ToCharArray();
            try
            {
                int portId = Convert.ToInt32(row[0]);
                string portName = String.Format("{0},{1}", Convert.ToString(row[1]), Convert.ToString(row[2]));

                float lon = 0;
                // A value that fails to parse leaves 0, so the row still yields a port instead of
                // being dropped.
                float.TryParse(Convert.ToString(row[5]), NumberStyles.Number, CultureInfo.InvariantCulture, out lon);
                float lat = 0;
                float.TryParse(Convert.ToString(row[6]), NumberStyles.Number, CultureInfo.InvariantCulture, out lat);
                // offset is added to lat, the second TextPoint argument; e.g. 51.5 with offset 360
                // becomes 411.5.
                lat += offset; //shift geogPostion of the port
                TextPoint textPoint = new TextPoint(lon, lat);
                // The label shows only the text before the first comma, which is column 1 unless
                // that column itself contains a comma.
                textPoint.Text = portName.Split(seperator)[0];

                int portSize = Convert.ToInt32(row[8]);
                SKBitmap imgDay = GetImage(portSize, DayTheme);
                SKBitmap imgNight = GetImage(portSize, NightTheme);

                PortInfo portInfo = new PortInfo(portId, portName, textPoint, imgDay, imgNight)
                {
                    PortSize = Convert.ToInt32(row[8]),
                    Description = Convert.ToString(row[9]),
                    DryDock = Convert.ToString(row[11]),
                    LatLong = textPoint.LatLongString(),
                    Cargoes = Convert.ToString(row[13])
                };
                portlist.Add(portInfo);
            }
            catch (Exception ex)
            {
                var exception = new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Reads the whole stream as text and adds each parsed row three times, with offsets -360,
        /// 0 and 360. A valid row therefore yields three PortInfo objects that share a name and
        /// bitmaps. The foreach body runs on the calling thread, so portlist.Add is never called
        /// concurrently, but the order of the rows may differ from the order in the file.
        /// </summary>
        private void Decode(Stream s)
        {
            string content = "";
            // A null stream leaves portlist unchanged.
            if (s != null)
            {
                StreamReader reader = new StreamReader(s);
                content = reader.ReadToEnd();
                reader.Close();

                //Parse csv File
                var table = Drasavo.Data.General.CsvParser.Parse(content, false);
                //loop all Rows and create for each iteration a Port
                foreach (DataRow row in table.Rows.AsParallel())
                {
                    //offset 360 to the left
                    AddPort(row, -360);
                    AddPort(row, 0);
                    //offset 360 to the right
                    AddPort(row, 360);
                }
            }
        }

        /// <summary>
        /// Example: size class 2 with DayTheme gives port32A.png, and size class 7 falls back to
        /// port48A.png. The bitmap is decoded only on its first request.
        /// </summary>
        private SKBitmap GetImage(int portSize, string themeMarker)
        {
            int sizeInPix;
            if (!_portImageSizes.TryGetValue(portSize, out sizeInPix))
                sizeInPix = 48;

            var file = $"port{sizeInPix}{themeMarker}.png";
            SKBitmap o;
            if (!imageCache.TryGetValue(file, out o))
            {
                using (var stream = Application.GetResourceStream(new Uri("pack://application:,,,/Drasavo.UI.Utils;component/Themes/Generic/Images/Ports/" + file, UriKind.Absolute)).Stream)
                {
                    o = SKBitmap.Decode(stream);
                    imageCache[file] = o;
                }
            }
            return o;
        }
        //filtered but not thread safe(AsParallel is in use to speed up))
        public List<PortInfo> Ports1
        {
            get
            {
                // Computed from portlist on the first read and then reused, so the first read must
                // come after Decode, as it does in AddLayers. A read made earlier caches an empty
                // list.
                if (ports1 == null)
                {
                    ports1 = GetPorts(1);
                }
                return ports1;
            }
        }
        public List<PortInfo> Ports2
        {
            get
            {
                if (ports2 == null)
                {
                    ports2 = GetPorts(2);
                }
                return ports2;
            }
        }
        public List<PortInfo> Ports3
        {
            get
            {
                if (ports3 == null)
                {
                    ports3 = GetPorts(3);
                }
                return ports3;
            }
        }

        public List<PortInfo> Ports4
        {
            get
            {
                if (ports4 == null)
                {
                    ports4 = GetPorts(4);
                }
                return ports4;
            }
        }

        private List<PortInfo> GetPorts(int filterValue)
        {
            // The query is unordered PLINQ, so the result need not keep portlist's order.
            return portlist.AsParallel().Where(portinfo => portinfo.PortSize == filterValue).ToList();
        }

        private void AddPortsToLayer(Layer layer, IEnumerable<PortInfo> filteredtList, Size size)
        {
            // Adds one image per port, always using the day icon, with DataContext set to the
            // PortInfo that ThemeChanged later reads. It also adds one PointCollection holding
            // every label position.
            using (layer.ModifiedSuppressor())
            {

                List<TextPoint> shapesPositions = new List<TextPoint>();
                foreach (var p in filteredtList)
                {
                    // size sets the image's display size, independent of the bitmap's pixel size
                    // chosen in GetImage.
                    var point = new ImageInfo(p.Name, p.TextPoint.Projected, new Drasavo.Data.Point(size.Width, size.Height));

                    Image i = new Image(point)
                    {
                        DataContext = p,
                        TextPoint = p.TextPoint,
                        Presenter = new SkiaGlobeIconPresenter(p.DayImage)

                    };
                    layer.AddImage(i);
                    shapesPositions.Add(p.TextPoint);
                }

                //Add Point For Text
                if (shapesPositions.Count > 0)
                {
                    var paint = brushProvider(S52Brush.CHBLK.ToString(), 0);
                    // Label height is 12 times ViewFactorWidth; width and ymargin are half the
                    // image size scaled, e.g. 32 with a factor of 1.5 gives 24.
                    float height = 12f * MediaConverter.ViewFactorWidth;
                    double width = size.Width * MediaConverter.ViewFactorWidth / 2;
                    double ymargin = size.Height * MediaConverter.ViewFactorHeight / 2;
                    var pointsCollectionStyle = new SkiaGlobeTextPointPresenter(paint.Color, height, width, ymargin);
                    var finalRes = new PointCollection("Ports", shapesPositions)
                    {
                        Presenter = pointsCollectionStyle
                    };
                    layer.AddPoints(finalRes);
                }
            }
        }

        public void ThemeChanged(string theme)
        {
            // Any theme name other than "night", compared case-insensitively, selects the day
            // icons. Each image's DataContext must be a PortInfo and each point presenter a
            // SkiaGlobeTextPointPresenter, as AddPortsToLayer sets up. The CHBLK paint is fetched
            // again for each layer so labels pick up its current value.
            foreach (GlobeData.Layer layer in Layers)
            {
                foreach (var img in layer.Images)
                {
                    if (string.Equals(theme, "night", StringComparison.OrdinalIgnoreCase))
                    {
                        img.Presenter = new SkiaGlobeIconPresenter((img.DataContext as PortInfo).NightImage);
                    }
                    else
                    {
                        img.Presenter = new SkiaGlobeIconPresenter((img.DataContext as PortInfo).DayImage);
                    }
                }
                var paint = brushProvider(S52Brush.CHBLK.ToString(), 0);
                foreach (var point in layer.Points)
                {
                    (point.Presenter as SkiaGlobeTextPointPresenter).SKPaint = paint;
                }
            }
        }
        #endregion private methods
    }
}
