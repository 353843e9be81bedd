/*
 * Processing modes a route query can request, with fixed integer values 0 to 3.
 */
namespace Drasavo.RoutingDB
{
    public enum RouteQueryProcessingOption
    {
        None=0,
        Fan=1,
        Trim=2,
        Auto=3
    }
}
