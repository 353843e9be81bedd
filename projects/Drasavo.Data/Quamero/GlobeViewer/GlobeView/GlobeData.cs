/*
 * Holds the globe's layers and the geographic shape types those layers contain. GlobeData keeps an
 * ordered, lock-guarded list of ILayer objects and raises LayerAdded and LayerRemoved when that
 * list changes. It subscribes to each layer's Modified and LayerReset events and re-raises them as
 * its own LayerModified and LayerReset. Shapes store points in degrees; projected coordinates are
 * cached per TextPoint and per Line and checked against the static Version, which the Projection
 * setter bumps, so a projection change makes each cache rebuild on its next read. Layer batches
 * shape changes through a suppression counter so that many additions can raise a single Modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// The globe model: an ordered list of layers holding points, lines, polygons and images in
    /// geographic coordinates. Projection is shared by every globe; Version marks the projection
    /// state, so cached projected points are rebuilt when it changes.
    /// </summary>
    public partial class GlobeData : ILayerManager
    {
        // --- static state
        private static IProjection projection = new MercatorProjection();
        /// <summary>
        /// Starts at 0 while every cache starts at -1, so the first read of any projected point
        /// always projects; the Projection setter increments it.
        /// </summary>
        private static int version = 0;

        public static IProjection Projection
        {
            get { return projection; }
            set
            {
                // A null projection falls back to Mercator, so Projected never works with a null
                // projection. The version bump invalidates every TextPoint and Line cache, even
                // when the same projection object is assigned again.
                projection = value ?? new MercatorProjection();
                version++;
            }
        }

        public static int Version
        {
            get { return version; }
            // Assigning a value different from the one the caches recorded also makes them
            // reproject, without any change of projection.
            set { version = value; }
        }

        // --- layer list
        private readonly List<ILayer> layers = new List<ILayer>();
        /// <summary>
        /// Guards only the list; events are raised after the lock is released, so handlers may call
        /// back into the manager.
        /// </summary>
        private readonly object layerLock = new object();

        public GlobeData()
        {
            // The base map is not shown yet: GlobeController.IsWorldMapVisible = true loads it.
            ShowBaseMap = false;
        }

        public event LayerUpdateHandler LayerAdded;
        public event LayerUpdateHandler LayerModified;
        public event LayerUpdateHandler LayerRemoved;
        public event LayerUpdateHandler LayerReset;

        public int StartIndexENC { get; set; }
        public bool UseHighResBaseMap { get; set; }
        public bool ShowBaseMap { get; set; }

        public int LayerCount
        {
            get
            {
                lock (layerLock)
                {
                    return layers.Count;
                }
            }
        }

        public int Count => LayerCount;

        public void AddLayer(ILayer layer)
        {
            // Appends; the index clamp in InsertLayer keeps this in range even if another thread
            // changes the count between the two locks.
            InsertLayer(LayerCount, layer);
        }

        public void InsertLayer(int i, ILayer layer)
        {
            if (layer == null)
                return;
            lock (layerLock)
            {
                // A layer already in the list is neither moved nor announced again, so its
                // handlers are never attached twice.
                if (layers.Contains(layer))
                    return;
                // An index past the end appends, so callers may insert behind a layer that is not
                // there yet.
                i = Math.Max(0, Math.Min(i, layers.Count));
                // For example, with 3 layers i = 7 becomes 3 and i = -2 becomes 0.
                layers.Insert(i, layer);
            }
            // Handlers are attached after the insert and outside the lock; from here on the
            // layer's own events are forwarded as LayerModified and LayerReset.
            layer.Modified += Layer_Modified;
            layer.LayerReset += Layer_LayerReset;
            LayerAdded?.Invoke(this, new LayerUpdateArgs(layer));
        }

        public void RemoveLayer(ILayer layer)
        {
            bool removed;
            lock (layerLock)
            {
                removed = layers.Remove(layer);
            }
            // Only a layer that was actually in the list is detached and announced; removing an
            // unknown or null layer has no visible effect.
            if (removed)
            {
                layer.Modified -= Layer_Modified;
                layer.LayerReset -= Layer_LayerReset;
                LayerRemoved?.Invoke(this, new LayerUpdateArgs(layer));
            }
        }

        public IEnumerable<ILayer> GetAllLayers()
        {
            lock (layerLock)
            {
                // Returns a copy, so callers can enumerate it while layers are added or removed
                // elsewhere.
                return layers.ToList();
            }
        }

        public ILayer GetLayerByName(string name)
        {
            lock (layerLock)
            {
                // Returns the first match in list order, since names are not unique, or null when
                // no layer matches.
                return layers.FirstOrDefault(l => l.Name == name);
            }
        }

        public ILayer GetLayerByIndex(int index)
        {
            lock (layerLock)
            {
                return index >= 0 && index < layers.Count ? layers[index] : null;
            }
        }

        public int IndexOf(ILayer layer)
        {
            lock (layerLock)
            {
                return layers.IndexOf(layer);
            }
        }

        private void Layer_Modified(object sender, EventArgs e)
        {
            // The sender is forwarded as the layer; a sender that is not an ILayer arrives as
            // null.
            LayerModified?.Invoke(this, new LayerUpdateArgs(sender as ILayer));
        }

        private void Layer_LayerReset(object sender, EventArgs e)
        {
            LayerReset?.Invoke(this, new LayerUpdateArgs(sender as ILayer));
        }

        // ---------------------------------------------------------------------------------------
        // --- Bounds
        /// <summary>
        /// A geographic box in degrees. When CrossesDateLine is set, LeftLongitude lies east of
        /// RightLongitude (e.g. 170 to -170).
        /// </summary>
        public class Bounds
        {
            public Bounds()
            {
                Reset();
            }

            public Bounds(float left, float top, float right, float bottom)
            {
                LeftLongitude = left;
                TopLatitude = top;
                RightLongitude = right;
                BottomLatitude = bottom;
                // Only this constructor infers the date-line flag; Add and the property setters
                // leave it as it is.
                CrossesDateLine = left > right;
            }

            public Bounds(double left, double top, double right, double bottom)
                : this((float)left, (float)top, (float)right, (float)bottom)
            {
            }

            public float LeftLongitude { get; set; }
            public float RightLongitude { get; set; }
            public float TopLatitude { get; set; }
            public float BottomLatitude { get; set; }
            public bool CrossesDateLine { get; set; }

            /// <summary>
            /// Empties the box: the next Add sets all four sides.
            /// </summary>
            public void Reset()
            {
                // These sentinels lie outside every real range: any real longitude is below 999
                // and above -999, and any latitude is above -99 and below 99, so the first added
                // point replaces all four sides. A box in this state also fails every Coincides
                // test, because its top lies below any other box's bottom.
                LeftLongitude = 999;
                RightLongitude = -999;
                TopLatitude = -99;
                BottomLatitude = 99;
                CrossesDateLine = false;
            }

            public void Add(TextPoint point)
            {
                if (point == null)
                    return;
                // This is a plain min/max, so points on either side of the date line widen the box
                // across the globe instead of setting CrossesDateLine; for example, 179 and -179
                // give left -179 and right 179.
                if (point.Longitude < LeftLongitude)
                    LeftLongitude = point.Longitude;
                if (point.Longitude > RightLongitude)
                    RightLongitude = point.Longitude;
                if (point.Latitude > TopLatitude)
                    TopLatitude = point.Latitude;
                if (point.Latitude < BottomLatitude)
                    BottomLatitude = point.Latitude;
            }

            /// <summary>
            /// The shorter longitude difference between the two, in 0..180 (e.g. 170 and -170
            /// give 20).
            /// </summary>
            public float DLong(float from, float to)
            {
                // The modulo folds differences of more than a full turn, so 0 and 540 give 180;
                // results above 180 are measured the other way round.
                float d = Math.Abs(to - from) % 360;
                return d > 180 ? 360 - d : d;
            }

            public bool Contains(double latitude, double longitude)
            {
                // Every edge counts as inside. A crossing box covers two spans, so left 170 and
                // right -170 hold longitudes 175 and -175 but not 0.
                if (latitude > TopLatitude || latitude < BottomLatitude)
                    return false;
                if (CrossesDateLine)
                    return longitude >= LeftLongitude || longitude <= RightLongitude;
                return longitude >= LeftLongitude && longitude <= RightLongitude;
            }

            /// <summary>
            /// True when the boxes overlap. With 'inclusive' set, boxes that only touch count.
            /// </summary>
            public bool Coincides(Bounds other, bool inclusive)
            {
                if (other == null)
                    return false;
                if (inclusive)
                {
                    // Latitude is tested first. The inclusive branch lets equal edges pass, while
                    // the strict branch rejects boxes that only share an edge.
                    if (other.BottomLatitude > TopLatitude || other.TopLatitude < BottomLatitude)
                        return false;
                }
                else if (other.BottomLatitude >= TopLatitude || other.TopLatitude <= BottomLatitude)
                {
                    return false;
                }
                // Each box splits into at most two plain longitude spans, and any overlapping pair
                // decides, so a box across the date line can match a box on either side of it.
                foreach (var a in LongitudeRanges())
                {
                    foreach (var b in other.LongitudeRanges())
                    {
                        if (inclusive ? (b.Item1 <= a.Item2 && b.Item2 >= a.Item1) : (b.Item1 < a.Item2 && b.Item2 > a.Item1))
                            return true;
                    }
                }
                return false;
            }

            private IEnumerable<Tuple<float, float>> LongitudeRanges()
            {
                // Left greater than right is treated as crossing even without the flag, so boxes
                // built through the setters still split at 180.
                if (CrossesDateLine || LeftLongitude > RightLongitude)
                {
                    yield return Tuple.Create(LeftLongitude, 180f);
                    yield return Tuple.Create(-180f, RightLongitude);
                }
                else
                {
                    yield return Tuple.Create(LeftLongitude, RightLongitude);
                }
            }

            public static explicit operator GBounds(Bounds bounds)
            {
                // GBounds takes (left, bottom, right, top), unlike Bounds' own order of (left,
                // top, right, bottom); CrossesDateLine is not carried over.
                return new GBounds(bounds.LeftLongitude, bounds.BottomLatitude, bounds.RightLongitude, bounds.TopLatitude);
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- TextPoint
        /// <summary>
        /// A geographic point (degrees) with optional text. Projected is worked out from the
        /// shared Projection and kept until Version changes.
        /// </summary>
        public class TextPoint
        {
            private Drasavo.Data.Point projected;
            /// <summary>
            /// -1 never equals the starting Version, so the first Projected read computes the
            /// point.
            /// </summary>
            private int projectedVersion = -1;
            private IProjection projectedBy;

            public TextPoint(float latitude, float longitude)
            {
                Latitude = latitude;
                Longitude = longitude;
            }

            public TextPoint(double latitude, double longitude)
                : this((float)latitude, (float)longitude)
            {
            }

            /// <summary>
            /// From a geographic point: x is the longitude, y the latitude.
            /// </summary>
            public TextPoint(GPoint point)
                : this((float)point.y, (float)point.x)
            {
            }

            public TextPoint(TextPoint other)
            {
                // Copies the coordinates, the text and the same DataContext reference; the
                // projection cache starts empty and is filled on the first read.
                Latitude = other.Latitude;
                Longitude = other.Longitude;
                Text = other.Text;
                DataContext = other.DataContext;
            }

            public float Latitude { get; set; }
            public float Longitude { get; set; }
            public string Text { get; set; }
            public object DataContext { get; set; }

            public Drasavo.Data.Point Projected
            {
                get
                {
                    IProjection p = GlobeData.Projection;
                    // The projection object itself is compared as well as the version, so a
                    // different projection is noticed even if Version was set back to an old
                    // value.
                    if (projectedVersion != GlobeData.Version || !ReferenceEquals(projectedBy, p))
                    {
                        // Project takes longitude then latitude, as x then y.
                        GPoint g = p.Project(Longitude, Latitude);
                        projected = new Drasavo.Data.Point(g.x, g.y);
                        projectedVersion = GlobeData.Version;
                        projectedBy = p;
                    }
                    return projected;
                }
            }

            public TextPoint Clone()
            {
                return new TextPoint(this);
            }

            public string LatLongString()
            {
                return FormatAngle(Latitude, "N", "S", 2) + " " + FormatAngle(Longitude, "E", "W", 3);
            }

            private static string FormatAngle(double angle, string positive, string negative, int degreeDigits)
            {
                double a = Math.Abs(angle);
                int degrees = (int)a;
                double minutes = (a - degrees) * 60.0;
                // Minutes that round to 60.000 at the three printed decimals carry into the
                // degrees, so 12.99999 prints as 13°00.000' and not as 12°60.000'.
                if (Math.Round(minutes, 3) >= 60.0)
                {
                    degrees++;
                    minutes = 0;
                }
                // Degrees are zero-padded to degreeDigits and the hemisphere letter comes from the
                // sign, so a longitude of -5.25 prints as 005°15.000'W.
                return degrees.ToString(new string('0', degreeDigits)) + "°" + minutes.ToString("00.000", System.Globalization.CultureInfo.InvariantCulture)
                    + "'" + (angle < 0 ? negative : positive);
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- Shape
        /// <summary>
        /// Common part of every drawable item: its presenter, data, cached geometry and bounds.
        /// </summary>
        public class Shape
        {
            private Bounds bounds = new Bounds();

            public PresenterBase Presenter { get; set; }
            public object DataContext { get; set; }
            /// <summary>
            /// Geometry built by the renderer and kept with the shape (e.g. Skia contours).
            /// </summary>
            public object Contours { get; set; }
            public int DisplayPriority { get; set; }
            public virtual string Name { get; set; }
            /// <summary>
            /// Key of the shape's feature in a render cache.
            /// </summary>
            public uint FeatureID { get; set; }

            public virtual Bounds Bounds
            {
                get { return bounds; }
                // A null assignment stores a fresh empty box, so Bounds never returns null.
                set { bounds = value ?? new Bounds(); }
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- Line
        public class Line : Shape
        {
            public string name = string.Empty;
            private TextPoint[] points;
            private Drasavo.Data.Point[] projectedPoints;
            private int projectedVersion = -1;

            public Line(int pointCount)
            {
                // A negative count gives an empty line; each slot stays null until it is set
                // through the indexer.
                points = new TextPoint[Math.Max(0, pointCount)];
            }

            public Line(LineBuilder builder)
            {
                points = builder.Points.ToArray();
                name = builder.Name;
                // The builder's box is copied into a new Bounds, so later changes to the builder
                // do not reach this line.
                Bounds = new Bounds(builder.Bounds.LeftLongitude, builder.Bounds.TopLatitude, builder.Bounds.RightLongitude, builder.Bounds.BottomLatitude)
                {
                    CrossesDateLine = builder.Bounds.CrossesDateLine
                };
            }

            public override string Name
            {
                get { return name; }
                set { name = value; }
            }

            public TextPoint[] Points => points;

            /// <summary>
            /// The points as geographic points (x longitude, y latitude).
            /// </summary>
            public IEnumerable<GPoint> GPoints => points.Select(p => new GPoint(p.Longitude, p.Latitude));

            public TextPoint this[int index]
            {
                get { return points[index]; }
                set
                {
                    points[index] = value;
                    // Clears the projected cache so the replaced point is projected again; values
                    // written directly into the Points array do not clear it.
                    projectedPoints = null;
                }
            }

            public int PointCount => points.Length;

            /// <summary>
            /// The points in projected coordinates, rebuilt when the projection changes.
            /// </summary>
            public Drasavo.Data.Point[] ProjectedPoints
            {
                get
                {
                    // Rebuilt when there is no cache, when the point count differs or when Version
                    // has moved; each entry reuses that TextPoint's own cache. A null point leaves
                    // a default Point in its slot.
                    if (projectedPoints == null || projectedPoints.Length != points.Length || projectedVersion != GlobeData.Version)
                    {
                        var result = new Drasavo.Data.Point[points.Length];
                        for (int i = 0; i < points.Length; i++)
                        {
                            if (points[i] != null)
                                result[i] = points[i].Projected;
                        }
                        projectedPoints = result;
                        projectedVersion = GlobeData.Version;
                    }
                    return projectedPoints;
                }
            }

            public virtual Line CloneLine()
            {
                var clone = new Line(PointCount);
                for (int i = 0; i < PointCount; i++)
                {
                    // Points are cloned one by one so the copy can be edited without touching this
                    // line; Contours and FeatureID are not copied.
                    clone.points[i] = points[i]?.Clone();
                }
                CopyTo(clone);
                return clone;
            }

            public virtual Line CloneReverse()
            {
                var clone = new Line(PointCount);
                for (int i = 0; i < PointCount; i++)
                {
                    // Index i takes point PointCount-1-i, so for 4 points the clone's first point
                    // is the original's last.
                    clone.points[i] = points[PointCount - 1 - i]?.Clone();
                }
                CopyTo(clone);
                return clone;
            }

            private void CopyTo(Line clone)
            {
                clone.name = name;
                clone.Presenter = Presenter;
                clone.DataContext = DataContext;
                clone.DisplayPriority = DisplayPriority;
                // Uses a new Bounds, so adjusting the clone's box leaves the original's box alone.
                clone.Bounds = new Bounds(Bounds.LeftLongitude, Bounds.TopLatitude, Bounds.RightLongitude, Bounds.BottomLatitude)
                {
                    CrossesDateLine = Bounds.CrossesDateLine
                };
            }

            /// <summary>
            /// Shoelace sum over longitude/latitude: negative area means clockwise.
            /// </summary>
            public virtual bool IsClockwise
            {
                get
                {
                    double sum = 0;
                    for (int i = 0; i < PointCount; i++)
                    {
                        var a = points[i];
                        var b = points[(i + 1) % PointCount];
                        // Each edge adds (x2 - x1)(y2 + y1), with x as longitude and y as
                        // latitude, widened to double. The square (0,0),(0,1),(1,1),(1,0) gives 0
                        // + 2 + 0 + 0 = 2, so it is clockwise. An empty or zero-area line gives
                        // false, and a null point throws.
                        sum += ((double)b.Longitude - a.Longitude) * ((double)b.Latitude + a.Latitude);
                    }
                    return sum > 0;
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- Polygon
        public class Polygon : Shape, ISelectable
        {
            public Polygon(Line perimeter)
                : this(perimeter, null)
            {
            }

            /// <summary>
            /// Set when a route crosses the area (RouteHelper, through the polygons MarpolLayerProvider registers).
            /// </summary>
            public bool IsSelected { get; set; }

            public Polygon(Line perimeter, IEnumerable<Line> internalContours)
            {
                Perimeter = perimeter;
                // The contour list is copied, but the Line objects inside it are shared with the
                // caller.
                InternalContours = internalContours?.ToList() ?? new List<Line>();
            }

            public Line Perimeter { get; private set; }

            public List<Line> InternalContours { get; private set; }

            public bool CanCull { get; set; } = true;

            public override string Name
            {
                // Name and Bounds live on the perimeter whenever there is one, so the polygon and
                // its perimeter always agree.
                get { return Perimeter?.Name; }
                set
                {
                    if (Perimeter != null)
                        Perimeter.Name = value;
                }
            }

            public override Bounds Bounds
            {
                get { return Perimeter != null ? Perimeter.Bounds : base.Bounds; }
                set
                {
                    if (Perimeter != null)
                        Perimeter.Bounds = value;
                    else
                        base.Bounds = value;
                }
            }

            public virtual Polygon Clone()
            {
                // This is a shallow copy: the new polygon shares the same perimeter and contour
                // Line objects, so changing the copy's Name or Bounds also changes the original's.
                return new Polygon(Perimeter, InternalContours)
                {
                    DataContext = DataContext,
                    Presenter = Presenter,
                    DisplayPriority = DisplayPriority
                };
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- PointCollection
        public class PointCollection : Shape
        {
            /// <summary>
            /// Flag values combine, so East | West is 6.
            /// </summary>
            [Flags]
            public enum PointVisibility
            {
                None = 0,
                Center = 1,
                East = 2,
                West = 4
            }

            private TextPoint[] points;

            public PointCollection()
                : this(string.Empty, 0)
            {
            }

            public PointCollection(string name, int count)
            {
                Name = name;
                points = new TextPoint[Math.Max(0, count)];
            }

            public PointCollection(string name, ICollection<TextPoint> points)
            {
                Name = name;
                // The collection is copied into an array and each point grows the box; Bounds.Add
                // skips null points.
                this.points = points?.ToArray() ?? new TextPoint[0];
                foreach (var p in this.points)
                {
                    Bounds.Add(p);
                }
            }

            public TextPoint this[int index]
            {
                get { return points[index]; }
                set
                {
                    points[index] = value;
                    // The box only grows: replacing a point keeps the extent of the point it
                    // replaced.
                    Bounds.Add(value);
                }
            }

            public TextPoint[] Points => points;

            public int PointCount => points.Length;

            public TextPoint FirstPoint => points.Length > 0 ? points[0] : null;

            /// <summary>
            /// Asks for the points to be drawn one by one rather than as one collection.
            /// </summary>
            public bool ProcessIndividually { get; set; }

            public virtual PointCollection Clone()
            {
                // The clone holds the same TextPoint objects in a new array, and its box is
                // rebuilt from them rather than copied.
                return new PointCollection(Name, points)
                {
                    DataContext = DataContext,
                    Presenter = Presenter,
                    DisplayPriority = DisplayPriority
                };
            }

            /// <summary>
            /// The points that fall inside the clip box. visibilityChanged is left as it is;
            /// subclasses that track visibility set it.
            /// </summary>
            public virtual ICollection<TextPoint> GetVisible(Bounds worldClipBox, ref bool visibilityChanged)
            {
                // Uses a set, so a point object stored twice is returned once; a null clip box
                // lets every non-null point through.
                var visible = new HashSet<TextPoint>();
                foreach (var p in points)
                {
                    if (p != null && (worldClipBox == null || worldClipBox.Contains(p.Latitude, p.Longitude)))
                        visible.Add(p);
                }
                return visible;
            }
        }

        // ---------------------------------------------------------------------------------------
        // --- Image
        public class Image : Shape
        {
            public Image(ImageInfo imageInfo)
            {
                ImageInfo = imageInfo;
                // The name is the image's file name, or null when there is no image info.
                Name = imageInfo?.FileName;
            }

            public ImageInfo ImageInfo { get; private set; }
            public bool StretchToFit { get; set; }
            /// <summary>
            /// Geographic anchor of the image; TextPointTo is the far corner of a stretched image.
            /// </summary>
            public TextPoint TextPoint { get; set; }
            public TextPoint TextPointTo { get; set; }
        }

        // ---------------------------------------------------------------------------------------
        // --- Layer
        /// <summary>
        /// A named set of shapes, shown between ViewScaleMin and ViewScaleMax. Modified is raised
        /// on each change unless suppressed (ModifiedSuppressor); LayerReset on Reset.
        /// </summary>
        public class Layer : ILayer
        {
            private readonly List<PointCollection> points = new List<PointCollection>();
            private readonly List<Line> lines = new List<Line>();
            private readonly List<Polygon> polygons = new List<Polygon>();
            private readonly List<Image> images = new List<Image>();
            private readonly object shapeLock = new object();
            /// <summary>
            /// Counts open suppressions; each SuppressModify call needs a matching
            /// ReactivateModify.
            /// </summary>
            private int suppressCount;
            /// <summary>
            /// Records that a change happened during suppression, so it can be reported once when
            /// the count returns to zero.
            /// </summary>
            private bool modifiedWhileSuppressed;
            private bool visible = true;

            public Layer(string name)
            {
                Name = name;
                ViewScaleMin = 0;
                // double.MaxValue means no upper limit, and IsVisibleAtScale also treats a value
                // of 0 or below that way.
                ViewScaleMax = double.MaxValue;
                CullPolygons = true;
            }

            public event EventHandler Modified;
            public event EventHandler LayerReset;

            public string Name { get; set; }

            public virtual bool Visible
            {
                get { return visible; }
                set { visible = value; }
            }

            public double ViewScaleMin { get; set; }
            public double ViewScaleMax { get; set; }

            /// <summary>
            /// When set, polygons outside the view are left out of a render.
            /// </summary>
            public bool CullPolygons { get; set; }

            public int zOrder { get; set; }
            public LoadData OnLoadData { get; set; }
            public AsyncLoad OnAsyncLoad { get; set; }

            /// <summary>
            /// Each list is copied under the lock, so callers enumerate a snapshot.
            /// </summary>
            public IEnumerable<PointCollection> Points { get { lock (shapeLock) { return points.ToList(); } } }
            public IEnumerable<Line> Lines { get { lock (shapeLock) { return lines.ToList(); } } }
            public IEnumerable<Polygon> Polygons { get { lock (shapeLock) { return polygons.ToList(); } } }
            public IEnumerable<Image> Images { get { lock (shapeLock) { return images.ToList(); } } }

            public int PointCount { get { lock (shapeLock) { return points.Count; } } }
            public int LineCount { get { lock (shapeLock) { return lines.Count; } } }
            public int PolygonCount { get { lock (shapeLock) { return polygons.Count; } } }

            public void AddPoints(PointCollection pointCollection)
            {
                if (pointCollection == null)
                    return;
                lock (shapeLock)
                {
                    points.Add(pointCollection);
                }
                // Raised after the lock is released and subject to suppression.
                OnModified();
            }

            public void AddPoints(PointCollection pointCollection, GlobeTextPointPresenter presenter)
            {
                // The presenter is set before the shape is added, so Modified listeners already
                // see it.
                if (pointCollection != null)
                    pointCollection.Presenter = presenter;
                AddPoints(pointCollection);
            }

            public void AddLine(Line line)
            {
                if (line == null)
                    return;
                lock (shapeLock)
                {
                    lines.Add(line);
                }
                OnModified();
            }

            public void AddLine(Line line, GlobeObjectPresenter presenter)
            {
                if (line != null)
                    line.Presenter = presenter;
                AddLine(line);
            }

            public void AddPolygon(Polygon polygon)
            {
                if (polygon == null)
                    return;
                lock (shapeLock)
                {
                    polygons.Add(polygon);
                }
                OnModified();
            }

            public void AddPolygon(Polygon polygon, GlobeObjectPresenter presenter)
            {
                if (polygon != null)
                    polygon.Presenter = presenter;
                AddPolygon(polygon);
            }

            public void AddImage(Image image)
            {
                if (image == null)
                    return;
                lock (shapeLock)
                {
                    images.Add(image);
                }
                OnModified();
            }

            public void AddImage(Image image, GlobeImagePresenter presenter)
            {
                if (image != null)
                    image.Presenter = presenter;
                AddImage(image);
            }

            /// <summary>
            /// Both limits are inclusive: with ViewScaleMin 1000 and ViewScaleMax 50000, scales
            /// 1000 and 50000 show and 999 does not.
            /// </summary>
            public bool IsVisibleAtScale(double currentScale)
            {
                // A ViewScaleMax of 0 turns the upper limit off (the providers set it so).
                return currentScale >= ViewScaleMin && (ViewScaleMax <= 0 || currentScale <= ViewScaleMax);
            }

            /// <summary>
            /// Removes every shape and raises LayerReset.
            /// </summary>
            public virtual void Reset()
            {
                // Raises LayerReset rather than Modified, and suppression does not hold it back.
                lock (shapeLock)
                {
                    points.Clear();
                    lines.Clear();
                    polygons.Clear();
                    images.Clear();
                }
                LayerReset?.Invoke(this, EventArgs.Empty);
            }

            public void SuppressModify()
            {
                lock (shapeLock)
                {
                    suppressCount++;
                }
            }

            /// <summary>
            /// Ends one suppression; when the last one ends, a change made meanwhile is reported
            /// once.
            /// </summary>
            public void ReactivateModify()
            {
                bool raise = false;
                lock (shapeLock)
                {
                    // An extra call with no open suppression leaves the count at zero instead of
                    // letting it go negative.
                    if (suppressCount > 0)
                        suppressCount--;
                    // For example, with two suppressors open and three shapes added, nothing is
                    // raised until the second closes; then Modified fires once.
                    if (suppressCount == 0 && modifiedWhileSuppressed)
                    {
                        modifiedWhileSuppressed = false;
                        raise = true;
                    }
                }
                // Raised outside the lock, as in OnModified.
                if (raise)
                    Modified?.Invoke(this, EventArgs.Empty);
            }

            public IDisposable ModifiedSuppressor()
            {
                // Meant for a using block: the suppressor counts up now and counts down on
                // Dispose.
                return new Suppressor(this);
            }

            protected void OnModified()
            {
                lock (shapeLock)
                {
                    if (suppressCount > 0)
                    {
                        modifiedWhileSuppressed = true;
                        return;
                    }
                }
                Modified?.Invoke(this, EventArgs.Empty);
            }

            private sealed class Suppressor : IDisposable
            {
                private Layer layer;

                public Suppressor(Layer layer)
                {
                    this.layer = layer;
                    layer.SuppressModify();
                }

                public void Dispose()
                {
                    layer?.ReactivateModify();
                    // Cleared so that a second Dispose does nothing and cannot end another
                    // caller's suppression.
                    layer = null;
                }
            }
        }
    }
}
