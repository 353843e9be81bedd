/*
 * Draws a user defined cell on the globe view. On each render it builds a UDCFeatureRendering for
 * each feature in the cell and lets it paint onto the canvas.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.Utils.S100.S102;
using SkiaSharp;
using System.Numerics;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public delegate void SelectUserDefinedCellFeature(UserDefinedCellFeature selectedFeature);

    public class UserDefinedCellAdorner : MouseAdornerBase
    {
        public UserDefinedCellAdorner(IGISView gISView, UserDefinedCell userDefinedCell, SkiaHelperExtensions skiaHelper) : base(gISView)
        {
            this.UserDefinedCell = userDefinedCell;
            this.SkiaHelper = skiaHelper;
        }

        public UserDefinedCell UserDefinedCell { get; private set; }
        public UserDefinedCellFeature SelectedFeature { get; set; }
        public SkiaHelperExtensions SkiaHelper { get; private set; }


        public override void Render(SKCanvas sKCanvas)
        {
            // Features are drawn in the dictionary's enumeration order, so later features paint
            // over earlier ones.
            foreach (var feature in UserDefinedCell.UserDefinedCellFeatures.Values)
            {
                var renderer = new UDCFeatureRendering(feature, base.GISView, SkiaHelper);
                renderer.Render(sKCanvas);
            }
        }
    }
}
