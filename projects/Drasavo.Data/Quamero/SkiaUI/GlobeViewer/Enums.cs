using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
	/// <summary>
	/// Values are explicit, so stored or compared numbers stay fixed if members are reordered.
	/// </summary>
	public enum CanvasPaintState
	{
        ReadyForOverlay=0,
        RefreshByLayers=1,
        RefreshByLayersComplete=2,
        SaveToBackground= 3,
        CancelRenderCycle=4,
        // The idle state: nothing queued, overlays drawn over the saved picture.
        ReadyToPaint=ReadyForOverlay
	}

	/// <summary>
	/// WorldView is 0; the remaining regions follow in declaration order.
	/// </summary>
	public enum ViewPortArea
	{
        WorldView=0,
        UK,
        NorthAtlantic,
        SouthAtlantic,
        Pacific,
        Indian,
        // The whole world, for weather overlay images (WeatherImageGeneratorJSON); SetView's default extent
        OverLay
    }
}
