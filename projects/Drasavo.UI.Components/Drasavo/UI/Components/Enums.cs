/*
 * Declares a parameterless delegate type that returns a height as double.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.UI.Components
{
	public delegate double GetMaxScrollViewerHeight();
}
