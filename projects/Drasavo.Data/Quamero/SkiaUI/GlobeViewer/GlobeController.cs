/*
 * Ties a globe viewer control to a GlobeData model, a GlobePresenter and a GSHHS base-map layer
 * provider, and exposes them to callers as one object. The constructor sets the shared Mercator
 * projection, builds the data, presenter, theme and layer provider, fills the provider's
 * presenters from the theme, subscribes to theme changes and finally registers itself on the
 * viewer. Navigation and zoom calls are forwarded to the presenter, while layer toggles change
 * GlobeData layers and then ask the presenter to refresh. Whether the base map shows is held in
 * TheGlobe.ShowBaseMap, which both IsWorldMapVisible and IsWorldCovered write.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.ComponentModel;


namespace Quamero.SkiaUI.GlobeViewer
{
    public class GlobeController : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing flag for IsWorldCovered; it is only set by that property and is not recomputed
        /// from ShowBaseMap.
        /// </summary>
        private bool isWorldCovered = false;

        private readonly GlobeViewTheme globeViewTheme;
        private readonly GlobeData theData;
        private readonly GlobePresenter thePresenter;
        private readonly IGlobeViewer globeViewer;
        private readonly GSHHSLayerProvider gshhLayerProvider;
        /// <summary>
        /// Single delegate raised by ToggleTools; the OnToggleTools setter replaces it rather than
        /// adding to it.
        /// </summary>
        private EventHandler onToggleTools;

        /// <summary>
        /// Only stored and returned by EncLayerProvider; nothing else in this class reads it.
        /// </summary>
        private IGlobeLayerProvider encLayerProvider;

        public void LoadTestData()
        {
        }

        public GlobeController(IGlobeViewer winControl)
        {
            // Projection is assigned through the type, so it is shared by every GlobeData rather
            // than set on this instance.
            GlobeData.Projection = new MercatorProjection();

            theData = new GlobeData();
            this.globeViewer = winControl;

            ZoomLevels levels = ZoomLevels.Defaults();

            // TheGlobe returns theData, so theData must be assigned before this line and before
            // the layer provider below is built.
            thePresenter = new GlobePresenter(winControl, TheGlobe, levels);
            globeViewTheme = new GlobeViewTheme();
            gshhLayerProvider = new GSHHSLayerProvider(TheGlobe);
            // Runs once directly for the initial theme, before the change handlers are attached.
            InitialisePresenters();
            globeViewTheme.ActiveThemeChanged += MapViewTheme_ActiveThemeChanged;
            // A second handler, so each theme change also reaches AdornerHelper after this
            // controller rebuilds its presenters.
            globeViewTheme.ActiveThemeChanged += AdornerHelper.MapViewTheme_ActiveThemeChanged;
            // Registers this controller on the viewer only after every field is set.
            winControl.GlobeController = this;
        }

        /// <summary>
        /// Rebuilds the layer provider's named presenters from the current theme. It first asks the
        /// viewer's resource cache for solid brushes in seven colours of every theme, then replaces
        /// the presenters keyed Land, Border, Water, Ice, DarkWater and DarkLand, and ends by
        /// telling the provider the theme changed.
        /// </summary>
        private void InitialisePresenters()
        {
            if (gshhLayerProvider != null)
            {
                // Empties the presenter dictionary so only the six keys set below remain after a
                // rebuild.
                gshhLayerProvider.ClearPresenters();
                // Brushes are requested for all theme entries, not just the active one.
                foreach (ThemeSettings settings in globeViewTheme.ThemeSettings.Values)
                {
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.IceColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.LandColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.MapPenColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.RouteColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.SeaColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.HighlightedColour, BrushType.SolidColourBrush));
                    globeViewer.ResourceCache.CreateSolidColourBrush(new BrushInfo(settings.TextColour, BrushType.SolidColourBrush));
                }

                PenInfo penInfo; BrushInfo brushInfo;
                GlobeObjectPresenter presenter;
                string pName; 

                // Land
                penInfo = null;
                pName = "Land";
                brushInfo = globeViewTheme.LandColour;
                // Land fills with the land colour but outlines with the theme's map pen colour and
                // width.
                penInfo = new PenInfo(globeViewTheme.MapPenColour, globeViewTheme.MapPenWidth);
                globeViewer.ResourceCache.CreatePenStroke(penInfo);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                // Border
                pName = "Border";
                brushInfo = globeViewTheme.BorderColour;
                // Border uses its own colour for both fill and outline, with the theme's border
                // pen width.
                penInfo = new PenInfo(brushInfo, globeViewTheme.BorderPenWidth);
                globeViewer.ResourceCache.CreatePenStroke(penInfo);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                // Water
                pName = "Water";
                brushInfo = globeViewTheme.SeaColour;
                penInfo = new PenInfo(brushInfo, 1.0f);
                globeViewer.ResourceCache.CreatePenStroke(penInfo);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                // Ice
                pName = "Ice";
                brushInfo = globeViewTheme.IceColour;
                penInfo = new PenInfo(brushInfo, 1.0f);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                // Dark Water
                pName = "DarkWater";
                // A fixed colour string not taken from the theme, so DarkWater and DarkLand look
                // the same in every theme.
                brushInfo = new BrushInfo("#1c2c5f", BrushType.SolidColourBrush);
                penInfo = new PenInfo(brushInfo, 1.0f);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                // Dark Land
                pName = "DarkLand";
                brushInfo = new BrushInfo("#454d41", BrushType.SolidColourBrush);
                penInfo = new PenInfo(brushInfo, 1.0f);
                presenter = new SkiaGlobeObjectPresenter(globeViewer.ResourceCache, brushInfo, penInfo);
                gshhLayerProvider.PresenterDictionary[pName] = presenter;

                gshhLayerProvider.ThemeChanged();

            }
        }

        /// <summary>
        /// newTheme is not read; presenters are rebuilt from whatever values globeViewTheme now
        /// reports.
        /// </summary>
        private void MapViewTheme_ActiveThemeChanged(string newTheme)
        {
            InitialisePresenters();
            gshhLayerProvider.ThemeChanged();
        }

        public GlobeData TheGlobe
        {
            get
            {
                return theData;
            }
        }

        public GlobePresenter GlobePresenter
        {
            get
            {
                return thePresenter;
            }
        }

        public IGlobeViewer GlobeViewer
        {
            get
            {
                return globeViewer;
            }
        }

        public IGlobeLayerProvider EncLayerProvider
        {
            get
            {
                return encLayerProvider;
            }
            set
            {
                encLayerProvider = value;
            }
        }

        /// <summary>
        /// LayerManager, NavigationManager and GlobePresenter all return the same presenter object,
        /// seen through different interfaces.
        /// </summary>
        public ILayerPresenter LayerManager
        {
            get
            {
                return thePresenter;
            }
        }

        public IGlobeNavigation NavigationManager
        {
            get
            {
                return thePresenter;
            }
        }

        public IGlobeCanvas Canvas
        {
            get
            {
                return globeViewer.Canvas;
            }
        }

        public GSHHSLayerProvider GSHHSLayerProvider
        {
            get
            {
                return gshhLayerProvider;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the viewer's current canvas; nothing is stored here.
        /// </summary>
        public bool UseRenderLoop
        {
            get
            {
                return Canvas.UseRenderLoop;
            }
            set
            {
                Canvas.UseRenderLoop = value;
            }
        }

        /// <summary>
        /// Returns the presenter's own delegate; it is only read here, never replaced.
        /// </summary>
        public UpdateUIEventHandler OnRefresh
        {
            get
            {
                return thePresenter.OnUpdateUI;
            }
        }

        /// <summary>
        /// Raises the stored handler with this controller as sender; with no handler nothing
        /// happens.
        /// </summary>
        public void ToggleTools()
        {
            onToggleTools?.Invoke(this, new EventArgs());
        }

        public void OnThemeChanged(string newTheme)
        {

        }

        /// <summary>
        /// Returns false when no layer has that name. The cast throws InvalidCastException if the
        /// lookup returns some other non-null type.
        /// </summary>
        public bool GetToggle(string strLayerName)
        {
            bool ret = false;
            GlobeData.Layer layer = (GlobeData.Layer)TheGlobe.GetLayerByName(strLayerName);
            if (layer != null)
            {
                ret = layer.Visible;
            }
            return ret;
        }

        public void SetToggle(string strLayerName, bool value)
        {
            GlobeData.Layer layer = (GlobeData.Layer)TheGlobe.GetLayerByName(strLayerName);
            if (layer != null)
            {
                layer.Visible = value;
            }
            // Refreshes even when the name matched no layer.
            LayerManager.RefreshLayers();
        }

        public void Toggle(string strLayerName)
        {
            // For an unknown name GetToggle gives false, so SetToggle is asked for true, finds no
            // layer and only refreshes.
            bool newToggle = !GetToggle(strLayerName);
            SetToggle(strLayerName, newToggle);
        }

        public bool IsWorldMapVisible
        {
            get
            {
                return TheGlobe.ShowBaseMap;
            }

            // Does nothing, and raises no notification, when the value is unchanged. Turning the
            // map on clears the provider, makes it visible and adds and initialises its layers,
            // either as a background task or inline depending on the presenter's
            // UseThreadedRefresh; turning it off only clears the provider.
            set
            {
                if (TheGlobe.ShowBaseMap != value)
                {
                    TheGlobe.ShowBaseMap = value;
                    if (value)
                    {
                        if (gshhLayerProvider != null)
                        {
                            gshhLayerProvider.Clear();
                            gshhLayerProvider.Visible(TheGlobe.ShowBaseMap);
                            gshhLayerProvider.AddLayers();
                            if (this.GlobePresenter.UseThreadedRefresh)
                            {
                                gshhLayerProvider.InitialiseLayersTask();
                            }
                            else
                            {
                                gshhLayerProvider.InitialiseLayers();
                            }

                        }
                    }
                    if (!value)
                    {
                        if (gshhLayerProvider != null)
                        {
                            gshhLayerProvider.Clear();
                        }
                    }
                    NotifyPropertyChanged("IsWorldMapVisible");
                }
            }
        }
        public bool UseHighResMap
        {
            get
            {
                return GSHHSLayerProvider.UseHighResMap;
            }
            set
            {
                // The chained assignment sets TheGlobe.UseHighResBaseMap first and then the
                // provider's flag to the same value; the getter reads only the provider.
                GSHHSLayerProvider.UseHighResMap = TheGlobe.UseHighResBaseMap = value;
            }
        }

        /// <summary>
        /// Called from the IsWorldCovered setter with ShowBaseMap, the inverse of the covered flag.
        /// </summary>
        public OnIsWorldCovered OnIsWorldCovered { get; set; }

        public bool IsWorldCovered
        {
            get
            {
                return isWorldCovered;
            }
            // Unlike IsWorldMapVisible, this setter has no equality check and always notifies. It
            // flips ShowBaseMap and the provider's visibility without clearing or reloading
            // layers, and raises no IsWorldMapVisible notification. For example, setting true
            // gives ShowBaseMap false, Visible(false), then the callback with false.
            set
            {
                isWorldCovered = value;
                TheGlobe.ShowBaseMap = !value;
                if (gshhLayerProvider != null)
                {
                    gshhLayerProvider.Visible(TheGlobe.ShowBaseMap);
                }
                // Copies the delegate to a local before the null check, so the same instance is
                // tested and then invoked.
                OnIsWorldCovered onIsWorldCovered = OnIsWorldCovered;
                if (onIsWorldCovered != null)
                {
                    onIsWorldCovered(TheGlobe.ShowBaseMap);
                }
                NotifyPropertyChanged("IsWorldCovered");
            }
        }

        public EventHandler OnToggleTools
        {
            get
            {
                return onToggleTools;
            }

            set
            {
                onToggleTools = value;
            }
        }

        /// <summary>
        /// Builds points as (longitude, latitude), so top 60, left -10, bottom 50, right 2 gives a
        /// top-left of (-10, 60) and a bottom-right of (2, 50) for the presenter.
        /// </summary>
        public void SetView(GlobeData.Bounds bounds, bool mantainAspectRatio = true)
        {
            float top =  bounds.TopLatitude;
            float left = bounds.LeftLongitude;
            float bottom = bounds.BottomLatitude;
            float right = bounds.RightLongitude;
            GPoint tlPoint = new GPoint((double)left, (double)top);
            GPoint brPoint = new GPoint((double)right, (double)bottom);
            GlobePresenter.SetView(tlPoint, brPoint, true, mantainAspectRatio);
        }

        /// <summary>
        /// Passes true as the second argument, as the bounds overload passes true as its third.
        /// </summary>
        public void SetView(ViewPortArea area)
        {
            thePresenter.SetView(area, true);
        }

        /// <summary>
        /// ZoomIn, ZoomOut and the four pan methods forward to the presenter with no checks here.
        /// </summary>
        public void ZoomIn()
        {
            thePresenter.ZoomIn();
        }

        public void ZoomOut()
        {
            thePresenter.ZoomOut();
        }

        public void PanUp()
        {
            thePresenter.PanUp();
        }

        public void PanDown()
        {
            thePresenter.PanDown();
        }

        public void PanLeft()
        {
            thePresenter.PanLeft();
        }

        public void PanRight()
        {
            thePresenter.PanRight();
        }

        /// <summary>
        /// The level is passed on unchecked, together with true.
        /// </summary>
        public void SetZoomLevel(int newLevel)
        {
            thePresenter.SetZoomLevel(newLevel, true);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when there are no
        /// subscribers; the property setters above call it with their own names.
        /// </summary>
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
