/*
 * Holds a globe viewer, builds one hidden layer with a view-scale range of 0 to 100000000 and adds
 * it to that viewer's globe, and raises property-change notifications by name. AddLayers depends
 * on the viewer passed to the constructor or set later through GlobeViewer.
 */
namespace Quamero.SkiaUI.Utils.LayerProviders
{
    using static Quamero.GlobeViewer.GlobeView.GlobeData;
    using Quamero.GlobeViewer.GlobeView;
    using Quamero.SkiaUI.GlobeViewer;
    using Quamero.SkiaUI.Utils.S100;
    using System.ComponentModel;

    public class LayerProviderBase : IGlobeLayerProvider, INotifyPropertyChanged
    {
        #region Fields

        private IS100GlobeViewer globeViewer;

        #endregion Fields

        #region Public Constructors

        public LayerProviderBase(IS100GlobeViewer globeViewer)
        {
            this.globeViewer = globeViewer;
        }

        #endregion Public Constructors

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Private Fields

        /// <summary>
        /// Never assigned, so it keeps int's default of 0 as the lower view-scale bound.
        /// </summary>
        private readonly int minValue;

        private readonly int maxValue = 100000000;

        #endregion Private Fields

        #region Public Properties

        public IS100GlobeViewer GlobeViewer
        {
            get
            {
                return globeViewer;
            }
            set
            {
                globeViewer = value;
            }
        }

        public Layer Layer { get; set; }

        #endregion Public Properties

        #region Public Methods

        public virtual void AddLayers()
        {
            // Each call creates a new layer and replaces the Layer property, so calling AddLayers
            // twice adds a second layer to the globe.
            this.Layer = new Layer("layerName");
            this.Layer.ViewScaleMin = minValue;
            this.Layer.ViewScaleMax =  maxValue;
            this.Layer.Visible = false;


            // GlobeViewer, its GlobeController and TheGlobe must all be non-null here, or this
            // line throws.
            GlobeViewer.GlobeController.TheGlobe.AddLayer(Layer);
        }

        public void NotifyPropertyChanged(string info)
        {
            // The event is null when no handler is subscribed, so invoking it without this check
            // would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion Public Methods
    }
}
