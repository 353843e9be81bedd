/*
 * Callback signature that receives a RoutePoint and returns nothing.
 */
namespace Drasavo.Data.Navigation
{
    public delegate void OnModifyPoint(RoutePoint insertedRpt);
}
