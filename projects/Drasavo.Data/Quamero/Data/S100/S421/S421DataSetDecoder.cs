using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Xml;
using Drasavo.Data.Navigation;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100.S421
{
    /// <summary>
    /// Route exchange xml file
    /// </summary>
    public class S421DataSetDecoder : S100GMLDecoder
    {
        /// <summary>
        /// constructor
        /// </summary>
        public S421DataSetDecoder() : base()
        {
            // The route is created once per decoder and filled in place. Calling Decode twice on
            // one instance adds the same waypoint and action point keys again, and Dictionary.Add
            // throws on a duplicate key.
            this.Route = new S421Route();
        }

        /// <summary>
        /// route
        /// </summary>
        public S421Route Route { get; }

        /// <summary>
        /// basic file decoder
        /// </summary>
        /// <returns>the decoded route</returns>
        public S421Route Decode(string fileName)
        {
            // A missing file is not an error: the decoder returns its current Route, which is
            // freshly constructed with empty collections unless Decode already ran on this
            // instance.
            if (File.Exists(fileName))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                // XmlResolver is cleared so loading never fetches external DTDs or entities named
                // in the file; every reference must resolve inside the document itself.
                xmlDocument.Load(fileName);

                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
                xmlnsManager.AddNamespace("S421", "http://www.iho.int/S421/gml/1.0");
                // Waypoint geometry is read through the S100 GML prefix (DecodeGeometryNode).
                xmlnsManager.AddNamespace("S100", xmlDocument.DocumentElement.GetNamespaceOfPrefix("S100") is string s100 && s100.Length > 0 ? s100 : "http://www.iho.int/s100gml/5.0");

                // The order matters. Waypoints must be in the dictionary before legs are decoded,
                // because each leg attaches itself to a waypoint looked up by id. The schedule
                // object must be assigned before schedule elements are added to its collections.
                DecodeRoute(xmlDocument, xmlnsManager);
                DecodeRouteInfo(xmlDocument, xmlnsManager);
                DecodeWayPoints(xmlDocument, xmlnsManager);
                DecodeWayPointLegs(xmlDocument, xmlnsManager);

                DecodeRouteSchedules(xmlDocument, xmlnsManager);
                DecodeRouteSchedule(xmlDocument, xmlnsManager);
                DecodeRouteScheduleManual(xmlDocument, xmlnsManager);
                DecodeRouteScheduleCalculated(xmlDocument, xmlnsManager);
                DecodeRouteScheduleElement(xmlDocument, xmlnsManager);

                DecodeRouteActionPoint(xmlDocument, xmlnsManager);
            }
            return this.Route;
        }

        /// <summary>
        /// route body
        /// </summary>
        private void DecodeRoute(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:route";

            // This takes the first route element anywhere in the document. If the file has none,
            // node is null and the next line throws a NullReferenceException.
            var node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);
            // Child names here carry no prefix, so they match only children in no namespace. A
            // child in the S421 namespace is not found, and its property is left null.
            this.Route.FormatVersion = node.SelectSingleNode("routeFormatVersion")?.InnerText;
            this.Route.GMLID = node.SelectSingleNode("routeID")?.InnerText;
            this.Route.EditionNo = node.SelectSingleNode("routeEditionNo")?.InnerText;
        }

        /// <summary>
        /// route information
        /// </summary>
        private void DecodeRouteInfo(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeInfo";

            // As with the route body, a file without a routeInfo element makes node null and the
            // following lookups throw.
            var node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);
            this.Route.Info.Name = node.SelectSingleNode("routeInfoName")?.InnerText;
            this.Route.Info.Author = node.SelectSingleNode("routeInfoAuthor")?.InnerText;

            var subNode = node.SelectSingleNode("routeInfoEditionTime");
            // Fields whose text is absent or fails to parse keep their default value,
            // DateTime.MinValue or 0. A value of zero cannot be told apart from a missing field.
            // Decimals are read in the invariant culture, as XML writes them; dates and whole
            // numbers use the current culture.
            if (subNode != null && DateTime.TryParse(subNode.InnerText, out DateTime editionTime))
                this.Route.Info.EditionTime = editionTime;

            this.Route.Info.Description = node.SelectSingleNode("routeInfoDescription")?.InnerText;

            subNode = node.SelectSingleNode("routeInfoStatus");
            if (subNode != null && int.TryParse(subNode.InnerText, out int status))
                this.Route.Info.Status = status;

            subNode = node.SelectSingleNode("routeInfoValidityStart");
            if (subNode != null && DateTime.TryParse(subNode.InnerText, out DateTime validityStart))
                this.Route.Info.ValidityStart = validityStart;

            subNode = node.SelectSingleNode("routeInfoValidityEnd");
            if (subNode != null && DateTime.TryParse(subNode.InnerText, out DateTime validityEnd))
                this.Route.Info.ValidityEnd = validityEnd;

            this.Route.Info.DeparturePortID1 = node.SelectSingleNode("routeInfoDeparturePortID1")?.InnerText;
            this.Route.Info.DeparturePortID2 = node.SelectSingleNode("routeInfoDeparturePortID2")?.InnerText;
            this.Route.Info.DeparturePortCall = node.SelectSingleNode("routeInfoDeparturePortCall")?.InnerText;

            this.Route.Info.ArrivalPortID1 = node.SelectSingleNode("routeInfoArrivalPortID1")?.InnerText;
            this.Route.Info.ArrivalPortID2 = node.SelectSingleNode("routeInfoArrivalPortID2")?.InnerText;
            this.Route.Info.ArrivalPortCall = node.SelectSingleNode("routeInfoArrivalPortCall")?.InnerText;

            subNode = node.SelectSingleNode("routeInfoVesselType");
            if (subNode != null && int.TryParse(subNode.InnerText, out int vesselType))
                this.Route.Info.VesselType = vesselType;

            this.Route.Info.VesselName = node.SelectSingleNode("routeInfoVesselName")?.InnerText;
            this.Route.Info.VesselMMSI = node.SelectSingleNode("routeInfoVesselMMSI")?.InnerText;
            this.Route.Info.VesselIMO = node.SelectSingleNode("routeInfoVesselIMO")?.InnerText;
            this.Route.Info.VesselVoyage = node.SelectSingleNode("routeInfoVesselVoyage")?.InnerText;

            subNode = node.SelectSingleNode("routeInfoVesselHeight");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double vesselHeight))
                this.Route.Info.VesselHeight = vesselHeight;

            subNode = node.SelectSingleNode("routeInfoVesselLength");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double vesselLenhgt))
                this.Route.Info.VesselLength = vesselLenhgt;

            subNode = node.SelectSingleNode("routeInfoVesselBeam");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double vesselBeam))
                this.Route.Info.VesselBeam = vesselBeam;

            // These four names start with an uppercase "RouteInfo", unlike the other children.
            // XPath matching is case-sensitive, so the element in the file must use exactly this
            // casing.
            subNode = node.SelectSingleNode("RouteInfoDraftMax");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double draftMax))
                this.Route.Info.DraftMax = draftMax;

            subNode = node.SelectSingleNode("RouteInfoAirDraftMax");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double airDraftMax))
                this.Route.Info.AirDraftMax = airDraftMax;

            subNode = node.SelectSingleNode("RouteInfoBeamMax");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double beamMax))
                this.Route.Info.BeamMax = beamMax;

            subNode = node.SelectSingleNode("RouteInfoLengthMax");
            if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double lenhgthMax))
                this.Route.Info.LengthMax = lenhgthMax;
        }

        /// <summary>
        /// way points
        /// </summary>
        private void DecodeWayPoints(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeWaypoint";

            // Each waypoint element yields one entry keyed by its gml id attribute. A waypoint
            // without that attribute throws, and two waypoints with the same id make Add throw.
            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(xpath, xmlnsManager))
            {
                var routeWaypoint = new RouteWaypoint();
                // GMLID and the dictionary key both come from the gml id, but through two
                // different routes: the GetGMLID helper here and the attribute read directly
                // below.
                routeWaypoint.GMLID = GetGMLID(node);
                routeWaypoint.ID = node.SelectSingleNode("routeWaypointID")?.InnerText;

                var subNode = node.SelectSingleNode("geometry");
                if (subNode!=null)
                {
                    routeWaypoint.Geometry = DecodeGeometryNode(subNode, xmlnsManager);
                }

                subNode = node.SelectSingleNode("routeWaypointTurnRadius");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double turnRadius))
                    routeWaypoint.TurnRadius = turnRadius;

                subNode = node.SelectSingleNode("routeWaypointExternalReferenceID");
                if (subNode != null && int.TryParse(subNode.InnerText, out int externalReferenceID))
                    routeWaypoint.ExternalReferenceID = externalReferenceID;

                var id = node.Attributes[csgmlID].Value;
                this.Route.WayPoints.Add(id, routeWaypoint);
                // The back-reference lets a waypoint reach its owning route, for example to find
                // sibling waypoints.
                routeWaypoint.Route = this.Route;
            }   
        }

        /// <summary>
        /// 航路段
        /// </summary>
        private void DecodeWayPointLegs(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeWaypointLeg";

            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(xpath, xmlnsManager))
            {
                var routeWaypointLeg = new RouteWaypointLeg();
                routeWaypointLeg.GMLID = GetGMLID(node);

                var subNode = node.SelectSingleNode("routeWaypointLegStarboardXTDL");
                if (subNode != null && int.TryParse(subNode.InnerText, out int starboardXTDL))
                    routeWaypointLeg.StarboardXTDL = starboardXTDL;

                subNode = node.SelectSingleNode("routeWaypointLegPortXTDL");
                if (subNode != null && int.TryParse(subNode.InnerText, out int portXTDL))
                    routeWaypointLeg.PortXTDL = portXTDL;

                subNode = node.SelectSingleNode("routeWaypointLegStarboardCL");
                if (subNode != null && int.TryParse(subNode.InnerText, out int starboardCL))
                    routeWaypointLeg.StarboardCL = starboardCL;

                subNode = node.SelectSingleNode("routeWaypointLegPortCL");
                if (subNode != null && int.TryParse(subNode.InnerText, out int portCL))
                    routeWaypointLeg.PortCL = portCL;

                subNode = node.SelectSingleNode("routeWaypointLegSafetyContour");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double safetyContour))
                    routeWaypointLeg.SafetyContour = safetyContour;

                subNode = node.SelectSingleNode("routeWaypointLegSafetyDepth");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double safetyDepth))
                    routeWaypointLeg.SafetyDepth = safetyDepth;

                subNode = node.SelectSingleNode("routeWaypointLegGeometryType");
                if (subNode != null && int.TryParse(subNode.InnerText, out int geometryType))
                    routeWaypointLeg.GeometryType = geometryType;

                subNode = node.SelectSingleNode("routeWaypointLegSOGMin");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double sogMin))
                    routeWaypointLeg.SOGMin = sogMin;

                subNode = node.SelectSingleNode("routeWaypointLegSOGMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double sogMax))
                    routeWaypointLeg.SOGMax = sogMax;

                subNode = node.SelectSingleNode("routeWaypointLegSTWMin");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double stwMin))
                    routeWaypointLeg.STWMin = stwMin;

                subNode = node.SelectSingleNode("routeWaypointLegSTWMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double stwMax))
                    routeWaypointLeg.STWMax = stwMax;

                subNode = node.SelectSingleNode("routeWaypointLegDraft");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double draft))
                    routeWaypointLeg.Draft = draft;

                subNode = node.SelectSingleNode("routeWaypointLegDraftForward");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double draftForward))
                    routeWaypointLeg.DraftFwd = draftForward;

                subNode = node.SelectSingleNode("routeWaypointLegDraftAft");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double draftAft))
                    routeWaypointLeg.DraftAft = draftAft;

                subNode = node.SelectSingleNode("routeWaypointLegDraftMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double draftMax))
                    routeWaypointLeg.DraftMax = draftMax;

                subNode = node.SelectSingleNode("routeWaypointLegAirDraftMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double airDraftMax))
                    routeWaypointLeg.AirDraftMax = airDraftMax;

                subNode = node.SelectSingleNode("routeWaypointLegBeamMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double beamMax))
                    routeWaypointLeg.BeamMax = beamMax;

                subNode = node.SelectSingleNode("routeWaypointLegLengthMax");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double lengthMax))
                    routeWaypointLeg.LengthMax = lengthMax;

                subNode = node.SelectSingleNode("routeWaypointLegStaticUKC");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double staticUKC))
                    routeWaypointLeg.StaticUKC = staticUKC;

                subNode = node.SelectSingleNode("routeWaypointLegDynamicUKC");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double dynamicUKC))
                    routeWaypointLeg.DynamicUKC = dynamicUKC;

                subNode = node.SelectSingleNode("routeWaypointLegSafetyMargin");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double safetyMargin))
                    routeWaypointLeg.SafetyMargin = safetyMargin;

                routeWaypointLeg.Note = node.SelectSingleNode("routeWaypointLegNote")?.InnerText;
                routeWaypointLeg.Issue = node.SelectSingleNode("routeWaypointLegIssue")?.InnerText;

                subNode = node.SelectSingleNode("routeWaypointLegCollection");
                if (subNode != null)
                {
                    // The href is split on both '#' and '.', so a value such as "#RWP.3" gives
                    // ["", "RWP", "3"]. Parts 1 and 2 are then joined back into "RWP.3", the
                    // waypoint key. An id with more dots keeps only its first two segments.
                    var stringSections = subNode.Attributes[cshref].Value.Split("#.".ToCharArray());
                    if (stringSections.Length > 2)
                    {
                        var id = stringSections[1] + "." + stringSections[2];
                        // A leg whose reference names no decoded waypoint is dropped. It is stored
                        // only through the waypoint it links to.
                        if (this.Route.WayPoints.ContainsKey(id))
                        {
                            // Each waypoint holds one leg. If a later leg references the same
                            // waypoint, it replaces the earlier one.
                            this.Route.WayPoints[id].RouteWaypointLeg = routeWaypointLeg;
                            routeWaypointLeg.WayPoint = this.Route.WayPoints[id];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// route schedules
        /// </summary>
        private void DecodeRouteSchedules(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
        }

        /// <summary>
        /// route schedule
        /// </summary>
        private void DecodeRouteSchedule(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeSchedule";

            // Only the first routeSchedule is read. The schedule is optional: without one the route
            // keeps the empty schedule its constructor made.
            var node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);
            if (node == null)
            {
                return;
            }

            var routeSchedule = new RouteSchedule();

            routeSchedule.ID = node.SelectSingleNode("routeScheduleID")?.InnerText;
            routeSchedule.Name = node.SelectSingleNode("routeScheduleName")?.InnerText;

            // This replaces the schedule created by the S421Route constructor, so any elements
            // already in the old schedule's collections are discarded.
            this.Route.Schedule = routeSchedule;
        }

        /// <summary>
        /// human input route schedule
        /// </summary>
        private void DecodeRouteScheduleManual(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeScheduleManual";

            var node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);
        }

        /// <summary>
        /// calculated route schedule
        /// </summary>
        private void DecodeRouteScheduleCalculated(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeScheduleCalculated";

            var node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);
        }

        /// <summary>
        /// the element of time and waypoints
        /// </summary>
        private void DecodeRouteScheduleElement(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            // The trailing space in this path and in the manual collection name further down is
            // part of the string as written.
            string xpath = $"//S421:routeScheduleElement ";

            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(xpath, xmlnsManager))
            {
                var routeScheduleElement = new RouteScheduleElement();

                // A waypoint id that is not an integer leaves WayPointID at 0.
                var subNode= node.SelectSingleNode("routeWaypointId");
                if (subNode != null && int.TryParse(subNode.InnerText, out int waypointId))
                    routeScheduleElement.WayPointID = waypointId;

                subNode= node.SelectSingleNode("routeScheduleElementPlanSOG");
                if (subNode != null && double.TryParse(subNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double planSOG))
                    routeScheduleElement.PlanSOG = planSOG;

                subNode = node.SelectSingleNode("routeScheduleElementETA");
                if (subNode != null && DateTime.TryParse(subNode.InnerText, out DateTime eta))
                    routeScheduleElement.ETA = eta;

                subNode = node.SelectSingleNode("routeScheduleElementETD");
                if (subNode != null && DateTime.TryParse(subNode.InnerText, out DateTime etd))
                    routeScheduleElement.ETD = etd;

                subNode = node.SelectSingleNode("routeScheduleElementETAWindowBefore");
                if (subNode != null && int.TryParse(subNode.InnerText,out int etaBefore))
                    routeScheduleElement.ETAWindowBefore = etaBefore;

                subNode = node.SelectSingleNode("routeScheduleElementETAWindowAfter");
                if (subNode != null && int.TryParse(subNode.InnerText, out int etaAfter))
                    routeScheduleElement.ETAWindowAfter = etaAfter;

                subNode = node.SelectSingleNode("routeScheduleElementETDWindowBefore");
                if (subNode != null && int.TryParse(subNode.InnerText, out int etdBefore))
                    routeScheduleElement.ETDWindowBefore = etdBefore;

                subNode = node.SelectSingleNode("routeScheduleElementETDWindowAfter");
                if (subNode != null && int.TryParse(subNode.InnerText, out int etdAfter))
                    routeScheduleElement.ETDWindowAfter = etdAfter;

                routeScheduleElement.Note = node.SelectSingleNode("routeScheduleElementNote")?.InnerText;

                // One element can be added to several collections if it contains more than one of
                // these children. Each Add throws if its gml id is already in that collection.
                subNode = node.SelectSingleNode("routeScheduleElementManualCollection ");
                if (subNode != null)
                {
                    string id = node.Attributes[csgmlID].Value;
                    this.Route.Schedule.RouteScheduleManual.Add(id, routeScheduleElement);
                }

                subNode = node.SelectSingleNode("routeScheduleElementCalculatedCollection");
                if (subNode != null)
                {
                    string id = node.Attributes[csgmlID].Value;
                    this.Route.Schedule.RouteScheduleCalculated.Add(id, routeScheduleElement);
                }

                // Recommended-collection elements go into RouteScheduleCalculated. An element that
                // carries both calculated and recommended children is therefore added there twice,
                // and the second Add throws on the duplicate key.
                subNode = node.SelectSingleNode("routeScheduleElementRecommendedCollection");
                if (subNode != null)
                {
                    string id = node.Attributes[csgmlID].Value;
                    this.Route.Schedule.RouteScheduleCalculated.Add(id, routeScheduleElement);
                }
            }
        }

        /// <summary>
        /// 航路行动点
        /// </summary>
        private void DecodeRouteActionPoint(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string xpath = $"//S421:routeActionPoint";

            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(xpath, xmlnsManager))
            {
                // An action point without a gml id throws. A duplicate id makes Add throw further
                // down.
                var id = node.Attributes[csgmlID].Value;

                var actionPoint = new ActionPoint();
                actionPoint.GMLID = id;

                actionPoint.Name = node.SelectSingleNode("routeActionPointName")?.InnerText;

                string idStr = node.SelectSingleNode("routeActionPointID")?.InnerText;
                // int.TryParse accepts null, so a missing child simply leaves the default. That is
                // why no null check on the node is needed here, unlike in the other decoders.
                if(int.TryParse(idStr,out int actionId))
                    actionPoint.ID = actionId;

                var subNode = node.SelectSingleNode("geometry");
                if (subNode != null)
                {
                    actionPoint.Geometry = DecodeGeometryNode(subNode, xmlnsManager);
                }

                idStr = node.SelectSingleNode("routeActionPointRadius")?.InnerText;
                if (double.TryParse(idStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double actionPointRadius))
                    actionPoint.PointRadius = actionPointRadius;

                idStr = node.SelectSingleNode("routeActionPointTimeToAct")?.InnerText;
                if (double.TryParse(idStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double timeToAct))
                    actionPoint.TimeToAct = timeToAct;

                idStr = node.SelectSingleNode("routeActionPointRequiredAction")?.InnerText;
                if (int.TryParse(idStr, out int requiredAction))
                    actionPoint.RequiredAction = requiredAction;

                actionPoint.RequiredActionDescription = node.SelectSingleNode("routeActionPointRequiredActionDescription")?.InnerText;
                actionPoint.ExternalReference = node.SelectSingleNode("routeActionPointExternalReference")?.InnerText;

                this.Route.ActionPoints.Add(id, actionPoint);
            }
        }

        /// <summary>
        /// 点或者线
        /// </summary>
        private IGM_Object DecodeGeometryNode(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            // The text of the geometry node is parsed as a coordinate list. Two or more points
            // make a curve, exactly one makes a point, and none returns null.
            var points = GM_Point.CreatePointsFromLineString(node.InnerText);
            if(points.Count>1) 
            {
                return new GM_Curve
                    {
                    Boundary = points,
                    GMLID = GetGMLID(node)
                    };
            }
            else if (points.Count == 1)
            {
                GM_Point point = points.FirstOrDefault();

                // A point's id is read two levels down, from the first child's first child, rather
                // than from the geometry node itself as for curves. This throws if the node lacks
                // that nesting.
                point.GMLID = GetGMLID(node.FirstChild.FirstChild);   
                return point;
            }
            return null;
        }
    }

    /// <summary>
    /// S421 route
    /// </summary>
    public class S421Route
    {
        /// <summary>
        /// constructor
        /// </summary>
        public S421Route()
        {
            // All collections start empty, never null, so a route whose file had no waypoints or
            // action points still enumerates safely.
            this.Info = new RouteInfo();
            this.WayPoints = new Dictionary<string, RouteWaypoint>();
            this.Schedule = new RouteSchedule();
            this.ActionPoints = new Dictionary<string, ActionPoint>();
        }

        /// <summary>
        /// gml id
        /// </summary>
        public string GMLID { get; set; } = string.Empty;

        /// <summary>
        /// route format version
        /// </summary>
        public string FormatVersion { get; set; }

        /// <summary>
        /// Edition No identify the version of data
        /// </summary>
        public string EditionNo { get; set; }

        /// <summary>
        /// route info (name, author, description, status, validity start, validity end)
        /// </summary>
        public RouteInfo Info { get; set; }

        /// <summary>
        /// way points
        /// </summary>
        public Dictionary<string, RouteWaypoint> WayPoints { get; set; }

        /// <summary>
        /// schedule
        /// </summary>
        public RouteSchedule Schedule { get; set; }

        /// <summary>
        /// The action points of this route
        /// </summary>
        public Dictionary<string, ActionPoint> ActionPoints { get; set; }
    }

    /// <summary>
    /// route info
    /// </summary>
    public class RouteInfo
    {
        /// <summary>
        /// route name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// route author
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Timestamp when the route was last edited
        /// </summary>
        public DateTime EditionTime { get; set; }

        /// <summary>
        /// Longer description, explanation or bakground information ffor the route
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 1 = Planned, 2 = Requested, 3 = Accepted, 4 = In Use, 5 = Completed, 6 = Deleted
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Route start validity period
        /// </summary>
        public DateTime ValidityStart { get; set; }

        /// <summary>
        /// Route end validity period
        /// </summary>
        public DateTime ValidityEnd { get; set; }

        /// <summary>
        /// IMO Port identification
        /// </summary>
        public string DeparturePortID1 { get; set; }

        /// <summary>
        /// UN/LOCODE
        /// </summary>
        public string DeparturePortID2 { get; set; }

        /// <summary>
        /// the name of the port of departure for display purposes
        /// </summary>
        public string DeparturePortCall { get; set; }

        /// <summary>
        /// IMO Port identification
        /// </summary>
        public string ArrivalPortID1 { get; set; }

        /// <summary>
        /// UN/LOCODE
        /// </summary>
        public string ArrivalPortID2 { get; set; }

        /// <summary>
        /// the name of the port of arrival for for display purposes
        /// </summary>
        public string ArrivalPortCall { get; set; }

        /// <summary>
        /// 1 = Fishing, 2 = Towing, 3 = Dredging, 4 = Military maneouvers, 5 = Cargo, 6 = Tanker, 7 = Passenger, 8 = Other
        /// </summary>
        public int VesselType { get; set; }

        /// <summary>
        /// the name of the vessel the route is designed for
        /// </summary>
        public string VesselName { get; set; }

        /// <summary>
        /// Maritime Mobile Service Identity. the 9-digit identifier of the vessel
        /// </summary>
        public string VesselMMSI { get; set; }

        /// <summary>
        /// IMO number for the vessel
        /// </summary>
        public string VesselIMO { get; set; }

        /// <summary>
        /// Vevessel voyage number
        /// </summary>
        public string VesselVoyage { get; set; }

        /// <summary>
        /// Height of vessel
        /// </summary>
        public double VesselHeight { get; set; }

        /// <summary>
        /// Length of vessel
        /// </summary>
        public double VesselLength { get; set; }

        /// <summary>
        /// Beam of vessel
        /// </summary>
        public double VesselBeam { get; set; }

        /// <summary>
        /// Maximum draft in this route plan
        /// </summary>
        public double DraftMax { get; set; }

        /// <summary>
        /// Maximum air draft in this route plan
        /// </summary>
        public double AirDraftMax { get; set; }

        /// <summary>
        /// Maximum beam in this route plan
        /// </summary>
        public double BeamMax { get; set; }

        /// <summary>
        /// Maximum length in this route plan
        /// </summary>
        public double LengthMax { get; set; }
    }

    /// <summary>
    /// A route waypoint keyed in S421Route.WayPoints. It is linked both ways with its leg and its
    /// route.
    /// </summary>
    public class RouteWaypoint : IGMLItem, ICellFeature
    {
        /// <summary>
        /// gml id
        /// </summary>
        public string GMLID { get; set; } = string.Empty;

        public S421Route Route { get; set; }

        public IGM_Object Geometry { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Is this waypoint fixed by the route creator, or may it be moved by automatic functions?
        /// </summary>
        public bool Fixed { get; set; }

        /// <summary>
        /// At waypoints where the route changes direction, if this is specified the ECDIS should display the ‘turn trapezoid’
        /// </summary>
        public double TurnRadius { get; set; }

        /// <summary>
        /// Identifier to cross-check this waypoint with third-party systems
        /// </summary>
        public int ExternalReferenceID { get; set; }

        /// <summary>
        /// This is set only when a leg's collection href resolves to this waypoint; otherwise it
        /// stays null.
        /// </summary>
        public RouteWaypointLeg RouteWaypointLeg { get; set; }

    }

    /// <summary>
    /// 航路段
    /// </summary>
    public class RouteWaypointLeg : IGMLItem, ICellFeature, IRouteWaypointLeg
    {
        /// <summary>
        /// gml id
        /// </summary>
        public string GMLID { get; set; } = string.Empty;

        public IGM_Object Geometry { get; set; }

        /// <summary>
        /// Starboard-side cross track distance limit in metres
        /// </summary>
        public int StarboardXTDL { get; set; }

        /// <summary>
        /// Port-side cross track distance limit in metres
        /// </summary>
        public int PortXTDL { get; set; }

        /// <summary>
        /// Starboard-side corridor limit in metres
        /// </summary>
        public int StarboardCL { get; set; }

        /// <summary>
        /// Port-side corridor limit in metres
        /// </summary>
        public int PortCL { get; set; }

        /// <summary>
        /// Safety contour value along this waypoint Leg
        /// </summary>
        public double SafetyContour { get; set; }

        /// <summary>
        /// 水深过浅
        /// Depth considered to be too shallow along this waypoint leg
        /// </summary>
        public double SafetyDepth { get; set; }

        /// <summary>
        /// 航线类型
        /// 0 for rhumb line, 1 for great-circle
        /// </summary>
        public int GeometryType { get; set; }

        /// <summary>
        /// Min speed in meters / second measured as speed over ground. Both STW and SOG limits may be specified
        /// </summary>
        public double SOGMin { get; set; }

        /// <summary>
        /// Max speed in meters / second measured as speed over ground.Both STW and SOG limits may be specified
        /// </summary>
        public double SOGMax { get; set; }

        /// <summary>
        /// Minimum through-water speed in meters / second
        /// </summary>
        public double STWMin { get; set; }

        /// <summary>
        /// Maximum through-water speed in meters / second
        /// </summary>
        public double STWMax { get; set; }

        /// <summary>
        /// Planned draft
        /// </summary>
        public double  Draft { get; set; }

        /// <summary>
        /// Forward draft
        /// </summary>
        public double  DraftFwd { get; set; }

        /// <summary>
        /// Aft draft
        /// </summary>
        public double  DraftAft { get; set; }

        /// <summary>
        /// Maximum draft
        /// </summary>
        public double  DraftMax { get; set; }

        /// <summary>
        /// Maximum air draft
        /// </summary>
        public double  AirDraftMax { get; set; }

        /// <summary>
        /// Maximum beam
        /// </summary>
        public double  BeamMax { get; set; }

        /// <summary>
        /// Maximum length
        /// </summary>
        public double  LengthMax { get; set; }

        /// <summary>
        /// Statically computed under-keel clearance
        /// </summary>
        public double  StaticUKC { get; set; }

        /// <summary>
        /// Dynamically computed under-keel clearance
        /// </summary>
        public double  DynamicUKC { get; set; }

        /// <summary>
        /// Safety margin added to ESI by the route planner
        /// </summary>
        public double  SafetyMargin { get; set; }

        /// <summary>
        /// Issue with this waypoint Leg
        /// </summary>
        public string Issue { get; set; }

        /// <summary>
        /// Additional notes or points to be observed
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// This is the reverse link of RouteWaypoint.RouteWaypointLeg, and is set in the same step.
        /// </summary>
        public RouteWaypoint WayPoint { get; set; }
    }
}
