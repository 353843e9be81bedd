/*
 * Integer-backed status codes for avoid-zone work, with fixed values 0 to 3.
 */
namespace Drasavo.RoutingDB
{
    public enum AvoidZonesStatus:int
    {
        Intialsing = 0,
        ProcessingOpenWater=1,
        Complete =2,
        Calulating = 3
    }
}
