/*
 * Builds a report row for a tide station, with the same name, location and description as the
 * plain station row, plus a comma-separated list of the numbers of the given route points.
 */
using System.Collections.Generic;
using Drasavo.ADPSDK;

namespace Quamero.SkiaUI.Reporting
{
    public class TideStationDetailsItem
    {
        public TideStationDetailsItem(TideStationDetails details, List<Drasavo.Data.Navigation.RoutePoint> routePoints)
        {
            this.Name = details.Name;
            if (details.Postion != null)
            {
                this.Location = string.Format("{0}{1}{2}", details.Postion.LatitudeAsString, System.Environment.NewLine, details.Postion.LongitudeAsString);
            }

            this.Description = details.Details;
            // Each number is appended as " n,", so 3 and 7 give " 3, 7," which the trim below
            // turns into "3, 7"; with no route points Waypoints stays null.
            foreach (var rpt in routePoints)
            {
                this.Waypoints += string.Format(" {0},", rpt.Number.ToString());
            }
            this.Waypoints = this.Waypoints?.Trim().TrimEnd(',');
        }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string Waypoints { get; set; }
    }
}
