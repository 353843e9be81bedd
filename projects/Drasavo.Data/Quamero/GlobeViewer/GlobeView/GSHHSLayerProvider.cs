/*
 * Creates a fixed set of GlobeData layers and fills them with shapes from shapefiles embedded in
 * the assembly that holds Quamero.GlobeViewer.Resources.Dummy. Each polygon and line gets a
 * presenter looked up by key in PresenterDictionary. The l, i and h layer sets cover consecutive
 * ViewScale bands: 10,000,000 and up, 6,000,000 to 10,000,000, and below 6,000,000. An ocean layer
 * spans all three bands. The required order is to fill PresenterDictionary, call AddLayers
 * (directly or through DefaultInitialisation), then call InitialiseLayers or InitialiseLayersTask;
 * ThemeChanged and LoadWeatherAnimationTheme later swap presenters without reloading shapes.
 */
using System.Collections.Generic;
using System.Numerics;
using System.IO;
using System.Threading.Tasks;

using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using System.Reflection;

using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;

namespace Quamero.GlobeViewer.GlobeView
{
    public class GSHHSLayerProvider
    {
        #region Fields
        /// <summary>
        /// The GlobeData that every created layer is registered with; the rest of the class reaches
        /// it through the private GlobeData property.
        /// </summary>
        private GlobeData globeData;
        //land masses
        private GlobeData.Layer ocean;
        /// <summary>
        /// Each layer field stays null until AddLayers creates it, and the null checks in AddLayers
        /// and in the loaders depend on that.
        /// </summary>
        private GlobeData.Layer l1;
        private GlobeData.Layer l2;
        private GlobeData.Layer l5;
        //ice
        private GlobeData.Layer i1;
        private GlobeData.Layer i2;
        private GlobeData.Layer i5;
        //high detail gshhs
        private GlobeData.Layer h1;
        private GlobeData.Layer h2;
        private GlobeData.Layer h3;
        private GlobeData.Layer h5;

        //borders
        private GlobeData.Layer border_l1;
        private GlobeData.Layer border_i1;
        private GlobeData.Layer border_h1;

        //rivers
        private GlobeData.Layer river_l1;
        private GlobeData.Layer river_i1;
        private GlobeData.Layer river_h1;

        //keys
        public const string landKey = "Land";
        public const string borderKey = "Border";
        public const string waterKey = "Water";
        public const string iceKey = "Ice";
        public const string darkLandKey = "DarkLand";
        public const string darkWaterKey = "DarkWater";

        /// <summary>
        /// Keyed by the constants above. Every lookup uses the indexer, so a missing key throws
        /// KeyNotFoundException where it is used instead of being skipped.
        /// </summary>
        public Dictionary<string, GlobeObjectPresenter> PresenterDictionary = new Dictionary<string, GlobeObjectPresenter>();

        /// <summary>
        /// Every layer this instance created, in creation order; Visible and Clear walk this list,
        /// not the layers of GlobeData.
        /// </summary>
        private List<GlobeData.Layer> layers = new List<GlobeData.Layer>();
        #endregion  Fields

        #region Constructor

        /// <summary>
        /// Only stores the GlobeData; no layer exists until AddLayers runs.
        /// </summary>
        public GSHHSLayerProvider(GlobeData globeData) {

            this.globeData = globeData;
        }

        /// <summary>
        /// After this call the map must be refilled before the next load or theme change, because
        /// their lookups throw on a missing key.
        /// </summary>
        public void ClearPresenters() {

            this.PresenterDictionary.Clear();
        }

        /// <summary>
        /// AddLayers must run before UseHighResMap is set, because its setter dereferences i1, i2
        /// and i5 without a null check. The Include flags do not stop AddLayers from creating the
        /// river and border layers; they only decide what gets loaded. Setting UseHighResMap to
        /// false lowers the i layers' ViewScaleMin to 0, so they also cover the h band.
        /// </summary>
        public void DefaultInitialisation() {

            this.IncludeBorders = false;
            this.IncludeRivers = true;

            this.AddLayers();
            this.UseHighResMap = false;
        }

        /// <summary>
        /// Sets the flag on each layer this provider created and leaves any other layer of
        /// GlobeData untouched.
        /// </summary>
        public void Visible(bool visible) {

            foreach (GlobeData.Layer l in this.Layers) {
                l.Visible = visible;
            }
        }

        /// <summary>
        /// Read only while loading, so a change takes effect the next time the layers are
        /// initialised.
        /// </summary>
        public bool IncludeRivers {
            get;
            set;
        }

        /// <summary>
        /// False unless set, so border files are skipped; DefaultInitialisation also sets it to
        /// false explicitly.
        /// </summary>
        public bool IncludeBorders {
            get;
            set;
        }

        /// <summary>
        /// Returns the live list, so adding or removing entries changes what Visible and Clear act
        /// on.
        /// </summary>
        public List<GlobeData.Layer> Layers {
            get {
                return this.layers;
            }
        }

        /// <summary>
        /// True once h1 exists and holds at least one polygon. That needs InitialiseHiResLayers to
        /// have run with UseHighResMap on and to have decoded a polygon from GSHHS_h_L1.
        /// </summary>
        public bool IsLayer1HighResInitialised {
            get {
                return (
                    this.h1 != null && this.h1.PolygonCount > 0
                );
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Creates each missing layer, sets its ViewScale band and registers it in both GlobeData
        /// and Layers. Fields that are already set are skipped, so repeated calls add nothing
        /// twice. The call order here fixes each layer's position in both lists.
        /// </summary>
        public void AddLayers() {

            if (this.ocean == null) {

                this.ocean = new GlobeData.Layer("GSHHS ocean base");
                // The ocean band from 0 to 1,000,000,000 covers the union of the l, i and h bands
                // set below.
                this.ocean.ViewScaleMin = 0;
                this.ocean.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.ocean);
                this.Layers.Add(this.ocean);
            }

            //land
            if (this.l1 == null) {

                //layer 1
                this.l1 = new GlobeData.Layer("ShapeFile_l1");
                // The l band starts at 10,000,000, where the i band ends; l1, l2, l5, river_l1 and
                // border_l1 all share it.
                this.l1.ViewScaleMin = 10000000;
                this.l1.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.l1);
                this.Layers.Add(this.l1);
            }

            if (this.river_l1 == null) {

                //layer 1
                this.river_l1 = new GlobeData.Layer("ShapeFile_river_l1");
                this.river_l1.ViewScaleMin = 10000000;
                this.river_l1.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.river_l1);
                this.Layers.Add(this.river_l1);
            }

            if (this.border_l1 == null) {

                //layer 1
                this.border_l1 = new GlobeData.Layer("ShapeFile_border_l1");
                this.border_l1.ViewScaleMin = 10000000;
                this.border_l1.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.border_l1);
                this.Layers.Add(this.border_l1);
            }

            if (this.l5 == null) {

                //layer 5
                this.l5 = new GlobeData.Layer("ShapeFile_l5");
                this.l5.ViewScaleMin = 10000000;
                this.l5.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.l5);
                this.Layers.Add(this.l5);
            }

            if (this.l2 == null) {

                //layer 2
                this.l2 = new GlobeData.Layer("ShapeFile_l2");
                this.l2.ViewScaleMin = 10000000;
                this.l2.ViewScaleMax = 1000000000;

                this.GlobeData.AddLayer(this.l2);
                this.Layers.Add(this.l2);
            }

            //ice
            if (this.i1 == null) {

                //layer 1
                this.i1 = new GlobeData.Layer("ShapeFile_i1");
                // The i band, 6,000,000 to 10,000,000, sits between the h and l bands;
                // UseHighResMap moves its lower end to 0 when high-res data is off.
                this.i1.ViewScaleMin = 6000000;
                this.i1.ViewScaleMax = 10000000;

                this.GlobeData.AddLayer(this.i1);
                this.Layers.Add(this.i1);
            }

            if (this.river_i1 == null) {

                //layer 1
                this.river_i1 = new GlobeData.Layer("ShapeFile_river_i1");
                this.river_i1.ViewScaleMin = 6000000;
                this.river_i1.ViewScaleMax = 10000000;

                this.GlobeData.AddLayer(this.river_i1);
                this.Layers.Add(this.river_i1);
            }

            if (this.border_i1 == null) {

                //layer 1
                this.border_i1 = new GlobeData.Layer("ShapeFile_border_i1");
                this.border_i1.ViewScaleMin = 6000000;
                this.border_i1.ViewScaleMax = 10000000;

                this.GlobeData.AddLayer(this.border_i1);
                this.Layers.Add(this.border_i1);
            }

            if (this.i2 == null) {

                //layer 2
                this.i2 = new GlobeData.Layer("ShapeFile_i2");
                this.i2.ViewScaleMin = 6000000;
                this.i2.ViewScaleMax = 10000000;

                this.GlobeData.AddLayer(this.i2);
                this.Layers.Add(this.i2);
            }

            if (this.i5 == null) {

                //layer 5
                this.i5 = new GlobeData.Layer("ShapeFile_i5");
                this.i5.ViewScaleMin = 6000000;
                this.i5.ViewScaleMax = 10000000;

                this.GlobeData.AddLayer(this.i5);
                this.Layers.Add(this.i5);
            }

            if (this.h1 == null) {

                //layer 1
                this.h1 = new GlobeData.Layer("ShapeFile_h1");
                // The h band, 0 to 6,000,000, is set even when UseHighResMap is off; in that case
                // the h layers simply stay empty.
                this.h1.ViewScaleMin = 0;
                this.h1.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.h1);
                this.Layers.Add(this.h1);
            }

            if (this.river_h1 == null) {

                //layer 1
                this.river_h1 = new GlobeData.Layer("ShapeFile_river_h1");
                this.river_h1.ViewScaleMin = 0;
                this.river_h1.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.river_h1);
                this.Layers.Add(this.river_h1);
            }

            if (this.border_h1 == null) {

                //layer 1
                this.border_h1 = new GlobeData.Layer("ShapeFile_border_h1");
                this.border_h1.ViewScaleMin = 0;
                this.border_h1.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.border_h1);
                this.Layers.Add(this.border_h1);
            }

            if (this.h2 == null) {

                //layer 2
                this.h2 = new GlobeData.Layer("ShapeFile_h2");
                this.h2.ViewScaleMin = 0;
                this.h2.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.h2);
                this.Layers.Add(this.h2);
            }

            if (this.h3 == null) {

                //layer 3
                this.h3 = new GlobeData.Layer("ShapeFile_h3");
                this.h3.ViewScaleMin = 0;
                this.h3.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.h3);
                this.Layers.Add(this.h3);
            }

            if (this.h5 == null) {

                //layer 5
                this.h5 = new GlobeData.Layer("ShapeFile_h5");
                this.h5.ViewScaleMin = 0;
                this.h5.ViewScaleMax = 6000000;

                this.GlobeData.AddLayer(this.h5);
                this.Layers.Add(this.h5);
            }
        }

        /// <summary>
        /// The flag is stored in GlobeData.UseHighResBaseMap, not in this class, so other readers
        /// of GlobeData see the same value.
        /// </summary>
        public bool UseHighResMap {

            get {
                return this.GlobeData.UseHighResBaseMap;
            }
            set {

                // Example: with the flag false, the i layers run from 0 to 10,000,000 and stand in
                // for the empty h layers. With it true, they stop at 6,000,000, where h1 to h5
                // take over.
                if (value) {

                    // river_i1 and border_i1 are null-checked here but i1, i2 and i5 are not, so
                    // AddLayers must have run first.
                    this.i1.ViewScaleMin = 6000000;
                    this.i2.ViewScaleMin = 6000000;
                    this.i5.ViewScaleMin = 6000000;
                    if (river_i1 != null) {
                        this.river_i1.ViewScaleMin = 6000000;
                    }
                    if (this.border_i1 != null) {
                        this.border_i1.ViewScaleMin = 6000000;
                    }
                }
                else {

                    this.i1.ViewScaleMin = 0;
                    this.i2.ViewScaleMin = 0;
                    this.i5.ViewScaleMin = 0;
                    if (river_i1 != null) {
                        this.river_i1.ViewScaleMin = 0;
                    }
                    if (this.border_i1 != null) {
                        this.border_i1.ViewScaleMin = 0;
                    }
                }

                // Only ViewScale limits change in this setter; no shapes are loaded or dropped, so
                // switching on needs a later InitialiseLayers call to fill the h layers.
                this.GlobeData.UseHighResBaseMap = value;
            }
        }

        /// <summary>
        /// Starts the low-res and high-res loads as two separate Task.Run tasks without waiting.
        /// The method returns before any shape is loaded, and the two loads may run at the same
        /// time.
        /// </summary>
        public void InitialiseLayersTask() {
            // High res have to come last if added

            this.InitialiseLowResLayersTask();
            this.InitialiseHiResLayersTask();
        }

        /// <summary>
        /// Runs both loads on the calling thread, low-res first, and returns only after every
        /// resource has been decoded.
        /// </summary>
        public void InitialiseLayers() {

            // High res have to come last if added
            this.InitialiseLowResLayers();
            this.InitialiseHiResLayers();
        }

        private void InitialiseLowResLayersTask() {
            // The task is not kept, so no caller waits for it or observes an exception it throws.
            Task.Run(() => {
                this.InitialiseLowResLayers();
            });
        }

        /// <summary>
        /// Adds the ocean polygon, then decodes the l files, the l river and border files as the
        /// flags allow, and then the i files, each into its matching layer. When a resource is
        /// absent, GetManifestResourceStream returns null and that file is skipped without error.
        /// </summary>
        private void InitialiseLowResLayers() {
            // The four corner points at ±85 and ±180 become the closed outline of the ocean
            // polygon.
            LineBuilder lb = new LineBuilder();
            lb.AddPoint(85.0f, -180.0f);
            lb.AddPoint(85.0f, 180.0f);
            lb.AddPoint(-85.0f, 180.0f);
            lb.AddPoint(-85.0f, -180.0f);
            GlobeData.Polygon p = new GlobeData.Polygon(lb.ToClosedPolyline(true));
            // Throws KeyNotFoundException if waterKey is missing from PresenterDictionary, before
            // any shapefile is read.
            p.Presenter = this.PresenterDictionary[GSHHSLayerProvider.waterKey];
            // The null-conditional call drops the polygon when AddLayers has not created the ocean
            // layer.
            this.ocean?.AddPolygon(p); ;

            string file;

            // A resource name is the namespace path followed by the file name, for example
            // Quamero.GlobeViewer.Resources.GSHHS_shp.l.GSHHS_l_L1.shp.
            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.l.{0}", "GSHHS_l_L1.shp");

            // Resources are read from the assembly that defines Resources.Dummy, whatever assembly
            // is calling.
            Assembly myAssembly = Assembly.GetAssembly(typeof(Quamero.GlobeViewer.Resources.Dummy));
            // DecodeShapes runs inside the using block because the reader is built on this stream,
            // which is disposed when the block ends.
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    // The final true resets l1 before adding shapes, so a reload replaces its
                    // contents instead of doubling them.
                    this.DecodeShapes(layer, this.l1, GSHHSLayerProvider.landKey, true);
                }
            }

            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.l.{0}", "GSHHS_l_L2.shp");
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    // l2 is drawn with the water presenter, unlike l1 and l5.
                    this.DecodeShapes(layer, this.l2, GSHHSLayerProvider.waterKey, true);
                }
            }

            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.l.{0}", "GSHHS_l_L5.shp");
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    this.DecodeShapes(layer, this.l5, GSHHSLayerProvider.landKey, true);
                }
            }

            //Rivers

            if (this.IncludeRivers && river_l1 != null) {
                // The layer is reset once before the loop, and each file is decoded with
                // layerReset false, so all eleven files accumulate in one layer.
                this.river_l1.Reset();
                for (int i = 1; i < 12; i++) {
                    // {0:00} pads to two digits: i = 1 gives WDBII_river_l_L01.shp and i = 11
                    // gives WDBII_river_l_L11.shp, and the loop stops before 12.
                    file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.l.{0}", string.Format("WDBII_river_l_L{0:00}.shp", i));
                    using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                        if (resourceData != null) {
                            ShapeFileReader layer = new ShapeFileReader(resourceData);
                            this.DecodeShapes(layer, this.river_l1, GSHHSLayerProvider.waterKey, false);
                        }
                    }
                }
            }

            if (this.IncludeBorders && border_l1 != null) {
                // Same pattern for the two border files, which use {0} without padding and so are
                // named L1 and L2.
                this.border_l1.Reset();
                for (int i = 1; i < 3; i++) {
                    file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.l.{0}", string.Format("WDBII_border_l_L{0}.shp", i));
                    using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                        if (resourceData != null) {
                            ShapeFileReader layer = new ShapeFileReader(resourceData);
                            this.DecodeShapes(layer, this.border_l1, GSHHSLayerProvider.borderKey, false);
                        }
                    }
                }
            }

            //Ice

            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.i.{0}", "GSHHS_i_L1.shp");
            // The i files follow the l pattern: i1 and i5 use the land presenter, i2 the water
            // presenter, and each layer is reset before decoding.
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    this.DecodeShapes(layer, this.i1, GSHHSLayerProvider.landKey, true);
                }
            }

            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.i.{0}", "GSHHS_i_L2.shp");
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    this.DecodeShapes(layer, this.i2, GSHHSLayerProvider.waterKey, true);
                }
            }

            file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.i.{0}", "GSHHS_i_L5.shp");
            using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                if (resourceData != null) {
                    ShapeFileReader layer = new ShapeFileReader(resourceData);
                    this.DecodeShapes(layer, this.i5, GSHHSLayerProvider.landKey, true);
                }
            }

            if (this.IncludeRivers && river_i1 != null) {
                // As for the l set, one reset is followed by files L01 to L11 appended into
                // river_i1.
                this.river_i1.Reset();
                for (int i = 1; i < 12; i++) {
                    file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.i.{0}", string.Format("WDBII_river_i_L{0:00}.shp", i));
                    using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                        if (resourceData != null) {
                            ShapeFileReader layer = new ShapeFileReader(resourceData);
                            this.DecodeShapes(layer, this.river_i1, GSHHSLayerProvider.waterKey, false);
                        }
                    }
                }
            }

            if (this.IncludeBorders && border_i1 != null) {
                this.border_i1.Reset();
                for (int i = 1; i < 3; i++) {
                    file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.i.{0}", string.Format("WDBII_border_i_L{0}.shp", i));
                    using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                        if (resourceData != null) {
                            ShapeFileReader layer = new ShapeFileReader(resourceData);
                            this.DecodeShapes(layer, this.border_i1, GSHHSLayerProvider.borderKey, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same fire-and-forget pattern as the low-res task.
        /// </summary>
        private void InitialiseHiResLayersTask() {
            Task.Run(() => {
                this.InitialiseHiResLayers();
            });
        }

        private void InitialiseHiResLayers() {
            // With UseHighResMap off, nothing is loaded and the h layers keep whatever shapes they
            // already hold.
            if (this.UseHighResMap) {
                string file;

                // Four h files are decoded in the order L1, L2, L5, L3 into h1, h2, h5 and h3;
                // only h2 uses the water presenter.
                Assembly myAssembly = Assembly.GetAssembly(typeof(Quamero.GlobeViewer.Resources.Dummy));
                file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.h.{0}", "GSHHS_h_L1.shp");
                using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                    if (resourceData != null) {
                        ShapeFileReader layer = new ShapeFileReader(resourceData);
                        this.DecodeShapes(layer, this.h1, GSHHSLayerProvider.landKey, true);
                    }
                }

                file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.h.{0}", "GSHHS_h_L2.shp");
                using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                    if (resourceData != null) {
                        ShapeFileReader layer = new ShapeFileReader(resourceData);
                        this.DecodeShapes(layer, this.h2, GSHHSLayerProvider.waterKey, true);
                    }
                }

                file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.h.{0}", "GSHHS_h_L5.shp");
                using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                    if (resourceData != null) {
                        ShapeFileReader layer = new ShapeFileReader(resourceData);
                        this.DecodeShapes(layer, this.h5, GSHHSLayerProvider.landKey, true);
                    }
                }

                file = string.Format("Quamero.GlobeViewer.Resources.GSHHS_shp.h.{0}", "GSHHS_h_L3.shp");
                using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                    if (resourceData != null) {
                        ShapeFileReader layer = new ShapeFileReader(resourceData);
                        this.DecodeShapes(layer, this.h3, GSHHSLayerProvider.landKey, true);
                    }
                }

                // rivers

                if (this.IncludeRivers && river_h1 != null) {
                    // River and border handling matches the low-res sets, but it runs only while
                    // UseHighResMap is on.
                    this.river_h1.Reset();
                    for (int i = 1; i < 12; i++) {
                        file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.h.{0}", string.Format("WDBII_river_h_L{0:00}.shp", i));
                        using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                            if (resourceData != null) {
                                ShapeFileReader layer = new ShapeFileReader(resourceData);
                                this.DecodeShapes(layer, this.river_h1, GSHHSLayerProvider.waterKey, false);
                            }
                        }
                    }
                }

                if (this.IncludeBorders && border_h1 != null) {
                    this.border_h1.Reset();
                    for (int i = 1; i < 3; i++) {
                        file = string.Format("Quamero.GlobeViewer.Resources.WDBII_shp.h.{0}", string.Format("WDBII_border_h_L{0}.shp", i));
                        using (Stream resourceData = myAssembly.GetManifestResourceStream(file)) {

                            if (resourceData != null) {
                                ShapeFileReader layer = new ShapeFileReader(resourceData);
                                this.DecodeShapes(layer, this.border_h1, GSHHSLayerProvider.borderKey, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties each created layer but keeps it in its field and registered with GlobeData. A
        /// later load therefore refills the same layers, and AddLayers creates none.
        /// </summary>
        public void Clear() {

            for (int i = 0; i < this.Layers.Count; i++) {
                if (this.Layers[i] != null) {

                    this.Layers[i].Reset();
                }
            }
        }

        /// <summary>
        /// Uses the same key for each layer as the loaders do, so a new theme needs only fresh
        /// PresenterDictionary entries, not a reload.
        /// </summary>
        public void ThemeChanged() {

            this.ChangePresenter(this.ocean, GSHHSLayerProvider.waterKey);

            //land
            this.ChangePresenter(this.l1, GSHHSLayerProvider.landKey);
            this.ChangePresenter(this.l2, GSHHSLayerProvider.waterKey);
            this.ChangePresenter(this.l5, GSHHSLayerProvider.landKey);

            //ice

            this.ChangePresenter(this.i1, GSHHSLayerProvider.landKey);
            this.ChangePresenter(this.i2, GSHHSLayerProvider.waterKey);
            this.ChangePresenter(this.i5, GSHHSLayerProvider.landKey);

            //high res base map
            this.ChangePresenter(this.h1, GSHHSLayerProvider.landKey);
            this.ChangePresenter(this.h2, GSHHSLayerProvider.waterKey);
            this.ChangePresenter(this.h3, GSHHSLayerProvider.landKey);
            this.ChangePresenter(this.h5, GSHHSLayerProvider.landKey);

            //rivers
            this.ChangePresenter(this.river_l1, GSHHSLayerProvider.waterKey);
            this.ChangePresenter(this.river_i1, GSHHSLayerProvider.waterKey);
            this.ChangePresenter(this.river_h1, GSHHSLayerProvider.waterKey);

            //borders
            this.ChangePresenter(this.border_l1, GSHHSLayerProvider.borderKey);
            this.ChangePresenter(this.border_i1, GSHHSLayerProvider.borderKey);
            this.ChangePresenter(this.border_h1, GSHHSLayerProvider.borderKey);
        }

        /// <summary>
        /// Same layer-to-key mapping as ThemeChanged but with the dark keys; border layers keep
        /// borderKey. Shapes loaded after this call still get the normal keys from DecodeShapes.
        /// </summary>
        public void LoadWeatherAnimationTheme() {

            this.ChangePresenter(this.ocean, GSHHSLayerProvider.darkWaterKey);

            //land
            this.ChangePresenter(this.l1, GSHHSLayerProvider.darkLandKey);
            this.ChangePresenter(this.l2, GSHHSLayerProvider.darkWaterKey);
            this.ChangePresenter(this.l5, GSHHSLayerProvider.darkLandKey);

            //ice

            this.ChangePresenter(this.i1, GSHHSLayerProvider.darkLandKey);
            this.ChangePresenter(this.i2, GSHHSLayerProvider.darkWaterKey);
            this.ChangePresenter(this.i5, GSHHSLayerProvider.darkLandKey);

            //high res base map
            this.ChangePresenter(this.h1, GSHHSLayerProvider.darkLandKey);
            this.ChangePresenter(this.h2, GSHHSLayerProvider.darkWaterKey);
            this.ChangePresenter(this.h3, GSHHSLayerProvider.darkLandKey);
            this.ChangePresenter(this.h5, GSHHSLayerProvider.darkLandKey);

            //rivers
            this.ChangePresenter(this.river_l1, GSHHSLayerProvider.darkWaterKey);
            this.ChangePresenter(this.river_i1, GSHHSLayerProvider.darkWaterKey);
            this.ChangePresenter(this.river_h1, GSHHSLayerProvider.darkWaterKey);

            //borders
            this.ChangePresenter(this.border_l1, GSHHSLayerProvider.borderKey);
            this.ChangePresenter(this.border_i1, GSHHSLayerProvider.borderKey);
            this.ChangePresenter(this.border_h1, GSHHSLayerProvider.borderKey);
        }

        #endregion Methods

        #region Private Methods
        /// <summary>
        /// Looks up the presenter once per layer and writes it onto every polygon and line. A null
        /// layer is skipped before the lookup, so its key need not exist.
        /// </summary>
        private void ChangePresenter(GlobeData.Layer layer, string strKey) {

            if (layer != null) {

                GlobeObjectPresenter p = this.PresenterDictionary[strKey];

                foreach (GlobeData.Polygon poly in layer.Polygons) {

                    poly.Presenter = p;
                }

                foreach (GlobeData.Line line in layer.Lines) {

                    line.Presenter = p;
                }
            }
        }

        /// <summary>
        /// Adds every polyline and polygon shape from the reader to the layer with the presenter
        /// for strKey; the switch ignores shapes of any other type. With layerReset false, shapes
        /// are appended, which the river and border loops depend on.
        /// </summary>
        private void DecodeShapes(ShapeFileReader reader, GlobeData.Layer layer, string strKey, bool layerReset = true) {

            // A null layer, such as one AddLayers never created, makes the whole file a no-op.
            if (layer != null) {

                if (layerReset) {
                    layer.Reset();
                }
                GlobeObjectPresenter presenter;
                ESRIShapeHelper shapeHelper = new ESRIShapeHelper();
                int i = 0;

                // The suppressor is held for the whole loop and disposed only after the last shape
                // has been added.
                using (var su = layer.ModifiedSuppressor()) {

                    foreach (Shape shape in reader.Shapes) {
                        
                        i++;
                        GPoint start = shape.Points[0];
                        GPoint end = shape.Points[shape.Points.Length - 2]; // last point is a duplicate of the first for a closed polygon


                        // Looked up again for every shape. A missing key throws on the first
                        // shape, after the reset above has already emptied the layer and before
                        // anything is added.
                        presenter = this.PresenterDictionary[strKey];

                        switch (shape.Type) {

                            case ShapeType.PolyLine: {

                                GlobeData.Line poly = shapeHelper.GetPolyLineFromShape(shape);

                                // A null line from the helper or a null presenter skips only that
                                // shape.
                                if (presenter != null && poly != null) {

                                    layer.AddLine(poly, presenter);
                                }
                            }

                            break;
                            case ShapeType.Polygon: {

                                if (presenter != null) {

                                    // A single part maps to one GlobeData.Polygon; otherwise
                                    // GetPolygonPartsFromShape returns one polygon per part, each
                                    // added with the same presenter.
                                    if (shape.NumParts == 1) {

                                        GlobeData.Polygon poly = shapeHelper.GetPolygonFromShape(shape);

                                        if (poly != null) {

                                            layer.AddPolygon(poly, presenter);
                                        }
                                    }
                                    else {

                                        List<GlobeData.Polygon> parts = shapeHelper.GetPolygonPartsFromShape(shape);

                                        // Null entries in the part list are skipped while the
                                        // remaining parts are still added.
                                        for (int index = 0; index < parts.Count; index++) {

                                            GlobeData.Polygon poly = parts[index];

                                            if (poly != null) {

                                                layer.AddPolygon(poly, presenter);
                                            }

                                            // Moves on to the next part, so every part of a
                                            // shape of several parts is added.
                                            if (index == 1) {
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    }
                }

                shapeHelper = null;
            }
        }
        #endregion Private Methods

        #region Private Properties

        /// <summary>
        /// Used by AddLayers and UseHighResMap in place of the field; it adds no logic of its own.
        /// </summary>
        private GlobeData GlobeData {
            get {
                return this.globeData;
            }
        }
        #endregion Private Properties
    }
}
