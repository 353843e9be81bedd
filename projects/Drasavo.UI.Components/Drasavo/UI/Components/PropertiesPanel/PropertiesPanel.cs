/*
 * Declares a void delegate type that receives a single GPoint.
 */
using Drasavo.IO.Spatial;
using System.Windows;

namespace Drasavo.UI.Components.PropertiesPanel
{
	public delegate void SearchAction(GPoint pt);
}
