using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.VoyagePlan
{
    // --- Route files brought into the plan, and the CSV route export.
    public partial class VoyagePlan
    {
        private const string CSVHeader = "WPT,Name,Latitude,Longitude,Radius,PortXTD,StbdXTD,Speed";

        /// <summary>
        /// Replaces the points of the route with those of an RTZ file and gives it the current
        /// plan's defaults.
        /// </summary>
        public static void ImportRTZFile(string fileName, Route route)
        {
            if (route == null)
                return;

            CurrentPlan?.SetDefaults(route);
            route.ImportRTZ(fileName);
            CurrentPlan?.ClearValidation();
        }

        /// <summary>
        /// Adds the route of an RTZ file received from another station to the current plan, with
        /// the given current waypoint selected. True when the file held a route (two points or
        /// more) and a plan took it.
        /// </summary>
        public static bool ImportRTZFile(string routeFolder, string routeFileName, bool isAlternative = false, int wayPointID = 0)
        {
            try
            {
                var plan = CurrentPlan;
                var fileName = Path.IsPathRooted(routeFileName) ? routeFileName : Path.Combine(routeFolder, routeFileName);
                if (plan == null || !File.Exists(fileName))
                    return false;

                var route = new Route(GetMinDepthAnnotationPoint);
                plan.SetDefaults(route);
                route.ImportRTZ(fileName);
                if (route.Count < 2)
                    return false;

                route.UniqueID = Guid.NewGuid().ToString();
                route.IsAlternative = isAlternative;
                if (wayPointID >= 0 && wayPointID < route.Count)
                    route.SelectedRoutePoint = route[wayPointID];
                plan.AllRoutes.AddRoute(route);
                return true;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                return false;
            }
        }

        /// <summary>
        /// Replaces the points of the route with those of a route file in the route's own XML
        /// form (as Route.SaveToFile writes it).
        /// </summary>
        public void ImportRTNFile(string fileName, Route route)
        {
            if (route == null)
                return;

            route.LoadFromFile(fileName);
            foreach (RoutePoint point in route.RoutePoints)
                point.Route = route;
            SetDefaults(route);
            ClearValidation();
        }

        /// <summary>
        /// Replaces the points of the route with the rows of a CSV file as ExportCSVfile writes
        /// them: a header row, then waypoint number, name, latitude and longitude in decimal
        /// degrees, turn radius (NM), port and starboard cross-track limits (metres) and speed
        /// (knots). Only latitude and longitude are required; rows that do not parse are skipped.
        /// </summary>
        public void ImportCSVFile(string fileName, Route route)
        {
            if (route == null)
                return;

            try
            {
                var lines = File.ReadAllLines(fileName);
                route.Clear();
                SetDefaults(route);
                foreach (var line in lines)
                {
                    var cells = line.Split(',').Select(c => c.Trim().Trim('"')).ToArray();
                    if (cells.Length < 4
                        || !double.TryParse(cells[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                        || !double.TryParse(cells[3], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                        continue;

                    var point = route.AddRoutePoint(lat, lon);
                    point.Name = cells[1];
                    if (cells.Length > 4 && double.TryParse(cells[4], NumberStyles.Float, CultureInfo.InvariantCulture, out var radius))
                        point.Radius = radius;
                    if (cells.Length > 5 && double.TryParse(cells[5], NumberStyles.Float, CultureInfo.InvariantCulture, out var port))
                        point.CrossTrackLimitPort = port;
                    if (cells.Length > 6 && double.TryParse(cells[6], NumberStyles.Float, CultureInfo.InvariantCulture, out var stbd))
                        point.CrossTrackLimitStbd = stbd;
                    if (cells.Length > 7 && double.TryParse(cells[7], NumberStyles.Float, CultureInfo.InvariantCulture, out var speed))
                        point.ExpectedSpeed = speed;
                }
                ClearValidation();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Writes the route's waypoints as CSV, in the form ImportCSVFile reads.
        /// </summary>
        public static void ExportCSVfile(string fileName, Route route)
        {
            try
            {
                var csv = new StringBuilder();
                csv.AppendLine(CSVHeader);
                foreach (RoutePoint point in route.RoutePoints)
                {
                    csv.AppendLine(string.Join(",",
                        point.Number.ToString(CultureInfo.InvariantCulture),
                        (point.Name ?? string.Empty).Replace(",", " "),
                        point.Latitude.ToString("R", CultureInfo.InvariantCulture),
                        point.Longitude.ToString("R", CultureInfo.InvariantCulture),
                        point.Radius.ToString(CultureInfo.InvariantCulture),
                        point.CrossTrackLimitPort.ToString(CultureInfo.InvariantCulture),
                        point.CrossTrackLimitStbd.ToString(CultureInfo.InvariantCulture),
                        point.ExpectedSpeed.ToString(CultureInfo.InvariantCulture)));
                }
                File.WriteAllText(fileName, csv.ToString());
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
}
