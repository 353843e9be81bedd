namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// The side of the antimeridian on which the view's nearer copy of the world lies (the
    /// PlotFixAdorner draws its second copy of the fix there).
    /// </summary>
    public partial class GlobePresenter
    {
        // --- dateline direction

        /// <summary>
        /// Positive when the view centre lies west of Greenwich, so the copy of the world across
        /// the antimeridian nearest to it is the one 360 degrees to the west; negative otherwise.
        /// </summary>
        public int Direction
        {
            get { return GeographicCentrePoint.x < 0 ? 1 : -1; }
        }
    }
}
