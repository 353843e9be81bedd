/*
 * Declares three delegates: one for layer change notices, one for loading data for a
 * RenderingContext, and one for a manual-update refresh per UsageBand.
 */
using Drasavo.Data.ENC;
using System.Runtime.CompilerServices;

namespace Quamero.GlobeViewer.GlobeView
{
	public delegate void LayerUpdateHandler(object sender, LayerUpdateArgs e);

	public delegate void LoadData(RenderingContext renderingContext);

	public delegate void ManualUpdateRefresh(UsageBand usageBand, string manualUpdate);
}
