/*
 * Callback type that returns a collection of position lines when it is invoked.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;

namespace Drasavo.WPFComponents.GlobeView.Adorners
{
    public delegate PositionLineCollection GetPositionLineCollection();
}
