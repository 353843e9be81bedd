/*
 * Extends the GML data set with an S-421 route. ImportRoute stores the route and appends one
 * feature element to the features element for each point waypoint, each leg and each point action
 * point. It also gives each leg a two-point curve. Waypoints are handled before action points, so
 * their elements come first. GetGM_Point looks up point geometry by GML id in the stored route
 * rather than in the XML, so it needs ImportRoute to have run, since the route field is only set
 * there.
 */
using Drasavo.IO.Spatial;
using Drasavo.IO.DBF;
using System.Xml;

namespace Quamero.Data.S100.S421
{
    public class S421DataSet : S100GMLDataSet
    {
        S421Route s421Route;

        public S421DataSet() : base()
        {
            // Marks the dataset root with the S-421 schema location and id; the base constructor
            // already declared the xsi prefix used here.
            DatasetElement.SetAttribute("xsi:noNamespaceSchemaLocation", "S421-InputSchema.xsd");

            DatasetElement.SetAttribute("id", "S421");
        }

        /// <summary>
        /// Method to import an S421 route from a Quamero.Data.S100.S421.S421Route instance.
        /// </summary>
        /// <param name="s421Route"></param>
        public void ImportRoute(S421Route s421Route)
        {
            // ImportWayPoints must come first, because it stores the route that Route and
            // GetGM_Point read.
            ImportWayPoints(s421Route);
            ImportActionPoints(s421Route);
        }

        public S421Route Route
        {
            get { return s421Route; }
        }

        public GM_Point GetGM_Point(string gmlID)
        {
            // Waypoints are searched before action points, so a waypoint wins if both use the same
            // id. A geometry that is not a GM_Point gives null.
            if (s421Route.WayPoints.TryGetValue(gmlID, out RouteWaypoint routeWaypoint))
            {
                return routeWaypoint.Geometry as GM_Point;
            }
            else if (s421Route.ActionPoints.TryGetValue(gmlID, out ActionPoint actionPoint))
            {
                return actionPoint.Geometry as GM_Point;
            }

            return null;
        }

        private void ImportActionPoints(S421Route s421Route)
        {
            foreach (string key in s421Route.ActionPoints.Keys)
            {
                // Create the action points
                ActionPoint ap = s421Route.ActionPoints[key];
                XmlElement actionRoute = null;

                // Action points without point geometry get no element at all.
                if (ap.Geometry is GM_Point)
                {
                    // Create the action point
                    actionRoute = DocElement.CreateElement("RouteActionPoint");

                    actionRoute.SetAttribute("id", key);

                    actionRoute.SetAttribute("primitive", "Point");
                }

                if (actionRoute != null)
                {
                    // Only the required action description is written as a child; the action
                    // point's other values stay out of the XML.
                    XmlElement reqActionDescriptionE = DocElement.CreateElement("routeActionPointRequredActionDescription");

                    reqActionDescriptionE.InnerText = ap.RequiredActionDescription;

                    actionRoute.AppendChild(reqActionDescriptionE);

                    FeaturesElement.AppendChild(actionRoute);
                }

            }
        }

        private void ImportWayPoints(S421Route s421Route)
        {
            this.s421Route = s421Route;
            // lastPt and curPt slide along the point waypoints, so each leg spans the previous and
            // the current point. For waypoints A, B, C with legs on B and C, B's leg runs A to B
            // and C's runs B to C. A leg on the first waypoint gets null as its first end.
            GM_Point lastPt = null, curPt = null;

            bool isFirstPoint = true;

            // Leg endpoints follow the order in which the dictionary keys enumerate.
            foreach (string key in s421Route.WayPoints.Keys)
            {
                // Create the geometry
                RouteWaypoint rwpt = s421Route.WayPoints[key];

                if (rwpt.Geometry is GM_Point)
                {
                    if (isFirstPoint)
                    {
                        curPt = rwpt.Geometry as GM_Point;
                        isFirstPoint = !isFirstPoint;
                    }
                    else
                    {
                        lastPt = curPt;
                        curPt = rwpt.Geometry as GM_Point;
                    }
                    AddWaypointElement(rwpt);
                }


                // Create the leg
                if (rwpt.RouteWaypointLeg != null)
                {
                    // The leg element is added even when this waypoint had no point geometry; in
                    // that case the leg reuses the previous pair of points.
                    AddRouteLegElement(rwpt);

                    GM_Curve leg = new GM_Curve();

                    leg.Boundary.Add(lastPt);
                    leg.Boundary.Add(curPt);

                    leg.GMLID = rwpt.RouteWaypointLeg.GMLID;

                    // Replaces any geometry the leg already had.
                    rwpt.RouteWaypointLeg.Geometry = leg;
                }

            }
        }

        private void AddWaypointElement(RouteWaypoint routeWayPoint)
        {
            #region geometry
            // Only id and primitive are written; the waypoint's coordinates are not put into the
            // XML.
            XmlElement rw = DocElement.CreateElement("RouteWaypoint");

            rw.SetAttribute("id", routeWayPoint.GMLID);

            rw.SetAttribute("primitive", "Point");

            FeaturesElement.AppendChild(rw);
            #endregion

        }


        private void AddRouteLegElement(RouteWaypoint routeWayPoint)
        {
            XmlElement rwpt = null;

            if (routeWayPoint.RouteWaypointLeg != null)
            {
                rwpt = DocElement.CreateElement("RouteWaypointLeg");

                rwpt.SetAttribute("id", routeWayPoint.RouteWaypointLeg.GMLID);

                rwpt.SetAttribute("primitive", "Curve");

                FeaturesElement.AppendChild(rwpt);
            }
        }
    }
}
