using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Drasavo.IO.NMEA.Exec
{
    /// <summary>
    /// Writes a route as an IEC 61174 RTZ 1.0 file, in the form Route.ImportRTZ reads back:
    /// routeInfo with the route name (and the vessel name and author of the transfer header),
    /// then one waypoint per route point with its position, turn radius and the leg towards it
    /// (cross-track limits in nautical miles, loxodrome or orthodrome). Waypoint ids count from
    /// startWayPointIndex + 1.
    /// </summary>
    public class RTZWriter
    {
        public static readonly XNamespace RTZ = "http://www.cirm.org/RTZ/1/0";

        private readonly int startWayPointIndex;

        public RTZWriter(int startWayPointIndex)
        {
            this.startWayPointIndex = startWayPointIndex;
        }

        /// <summary>
        /// The schedule indices are not part of the file: only the route is written.
        /// </summary>
        public void ConvertToXML(string fileName, IRouteTransferHeader header, Route route, int scheduleIndex, int alternativeIndex)
        {
            try
            {
                ToXml(header, route).Save(fileName);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "RTZWriter " + fileName);
            }
        }

        public XDocument ToXml(IRouteTransferHeader header, Route route)
        {
            XElement waypoints = new XElement(RTZ + "waypoints");
            RoutePoint previous = null;
            int id = startWayPointIndex + 1;
            foreach (RoutePoint point in route.RoutePoints)
            {
                XElement waypoint = new XElement(RTZ + "waypoint",
                    new XAttribute("id", id++),
                    new XAttribute("radius", Number(point.Radius)));
                if (!string.IsNullOrEmpty(point.Name))
                {
                    waypoint.Add(new XAttribute("name", point.Name));
                }
                waypoint.Add(new XElement(RTZ + "position",
                    new XAttribute("lat", Number(point.Latitude)),
                    new XAttribute("lon", Number(point.Longitude))));
                // The leg on a waypoint is the leg arriving at it, so its data comes from the
                // previous point, which owns that leg.
                if (previous != null)
                {
                    waypoint.Add(new XElement(RTZ + "leg",
                        new XAttribute("starboardXTD", Number(previous.CrossTrackLimitStbd / GeogPosition.METERSinNAUTICALMILE)),
                        new XAttribute("portsideXTD", Number(previous.CrossTrackLimitPort / GeogPosition.METERSinNAUTICALMILE)),
                        new XAttribute("geometryType", previous.CalculationType == CalculationType.GreatCircle ? "Orthodrome" : "Loxodrome")));
                }
                waypoints.Add(waypoint);
                previous = point;
            }
            return new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement(RTZ + "route",
                    new XAttribute("version", "1.0"),
                    RouteInfo(header, route),
                    waypoints));
        }

        private static XElement RouteInfo(IRouteTransferHeader header, Route route)
        {
            XElement info = new XElement(RTZ + "routeInfo", new XAttribute("routeName", route.Description ?? string.Empty));
            if (header != null && !string.IsNullOrEmpty(header.VesselName))
            {
                info.Add(new XAttribute("vesselName", header.VesselName));
            }
            if (header != null && !string.IsNullOrEmpty(header.Author))
            {
                info.Add(new XAttribute("routeAuthor", header.Author));
            }
            return info;
        }

        private static string Number(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }
}
