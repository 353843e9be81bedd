/*
 * Callback type that is handed one fix candidate and returns nothing.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.WPFComponents.GlobeView.Adorners
{
    public delegate void PlotFix(FixCandidate fc);
}
