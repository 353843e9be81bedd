/*
 * Builds a rotated chart symbol to mark a point on a vessel's track history on the globe view. The
 * constructor picks one of two symbols by vessel ID and turns it by the given angle in degrees.
 */
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;
using Drasavo.IO.NMEA.DataModel;
using Quamero.SkiaUI.S57ENCProvider;
namespace Drasavo.UI.Utils.LayerProviders
{
	public class TrackPointPresenter : GlobeTextPointPresenter
	{

		private SymbolPresenter presenter;
		public TrackPointPresenter(double rotation, ITrackHistory thp) : base()
		{

			// This is an exact, case-sensitive string match, so any other ID, null included, gets
			// the second symbol.
			if (thp.Vessel_ID == "Ownship2")
			{
				var symbols = ENCTheme.SymbolData("PASTRK04");
				presenter = new SymbolPresenter(null);
				presenter.AddSymbols(symbols, SKMatrix.CreateRotationDegrees((float)rotation));
            }
            else
			{
				var symbols = ENCTheme.SymbolData("PASTRK01");
				presenter = new SymbolPresenter(null);
				presenter.AddSymbols(symbols, SKMatrix.CreateRotationDegrees((float)rotation));
			}
		}
    }
}
