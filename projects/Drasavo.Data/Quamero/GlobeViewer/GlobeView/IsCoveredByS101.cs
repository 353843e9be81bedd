/*
 * Callback that returns a set of strings for the given bounds and usage band.
 */
using Drasavo.IO.Spatial;
using System.Collections.Generic;

namespace Quamero.GlobeViewer.GlobeView
{
	public delegate HashSet<string> IsCoveredByS101(GBounds bounds, int usageBand);
}
