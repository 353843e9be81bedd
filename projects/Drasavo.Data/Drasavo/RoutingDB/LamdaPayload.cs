/*
 * Holds two coordinate arrays together with a route query.
 */
namespace Drasavo.RoutingDB
{
   public class LamdaPayload
    {
        public LamdaPayload()
        {
        }

        public double[] A { get; set; }
        public double[] B { get; set; }

        public RouteQuery Query { get; set; }
    }
}
