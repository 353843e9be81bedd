/*
 * Declares checks for enabled and running state, launch and kill, and setting a view by two GPoint
 * corners or setting a Route.
 */
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;

namespace Drasavo.ADPSDK.ADSD
{
    public interface IADSDHelper
    {
        bool IsEnabled();

        bool Launch();

        bool IsRunning();

        void SetView(GPoint topLeft, GPoint bottomRight);

        void SetRoute(Route route);

        void Kill();
    }
}
