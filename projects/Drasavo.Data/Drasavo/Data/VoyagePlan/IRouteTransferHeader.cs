/*
 * Read-only header for a transferred route: name, author, status, vessel name, and a cross-track
 * limit held as a double.
 */
namespace Drasavo.Data.VoyagePlan
{
    public interface IRouteTransferHeader
    {
        string Name
        {
            get;
        }
        string Author
        {
            get;
        }
        string Status
        {
            get;
        }
        string VesselName
        {
            get;
        }
        double CrossTrackLimit
        {
            get;
        }
    }
}
