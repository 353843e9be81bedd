using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using IHOGeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Sorts S-101 features found on a route the way ENCValidator and
    /// RouteMonitoringDevice.GetAlertType sort S-57 ones: the danger feature codes by geometry,
    /// and the areas for which special conditions exist.
    /// </summary>
    public static partial class CellValidator
    {
        // --- dangers (crossing the safety contour)

        /// <summary>
        /// Areas: depth and dredged areas (shallower than the safety contour when reported), land
        /// and unsurveyed areas.
        /// </summary>
        public static readonly HashSet<string> DangerFeatures = new HashSet<string>
        {
            S101FeatureCodeLookups.csDepthArea,
            S101FeatureCodeLookups.csDredgedArea,
            S101FeatureCodeLookups.csLandArea,
            S101FeatureCodeLookups.csUnsurveyedArea,
        };

        /// <summary>
        /// Lines: the depth contour (the safety contour).
        /// </summary>
        public static readonly HashSet<string> DangerLines = new HashSet<string>
        {
            S101FeatureCodeLookups.csDepthContour,
        };

        /// <summary>
        /// Points: the isolated dangers that carry a minimum depth.
        /// </summary>
        public static readonly HashSet<string> DangerPoints = new HashSet<string>
        {
            S101FeatureCodeLookups.csUnderwaterAwashRock,
            S101FeatureCodeLookups.csWreck,
            S101FeatureCodeLookups.csObstruction,
        };

        // --- areas for which special conditions exist

        /// <summary>
        /// The S-101 names of the areas that ENCValidator.IsAreaForWhichSepecialConditionExists
        /// accepts (RESARE, TSEZNE, ISTZNE, CTNARE, OSPARE, SPLARE, SUBTLN, ACHARE, MARCUL, MIPARE).
        /// </summary>
        private static readonly HashSet<string> specialConditionAreas = new HashSet<string>
        {
            S101FeatureCodeLookups.csRestrictedArea,
            "TrafficSeparationZone",
            "InshoreTrafficZone",
            S101FeatureCodeLookups.csCautionArea,
            "OffshoreProductionArea",
            S101FeatureCodeLookups.csSeaplaneLandingArea,
            "SubmarineTransitLane",
            S101FeatureCodeLookups.csAnchorageArea,
            S101FeatureCodeLookups.csMarineFarmCulture,
            S101FeatureCodeLookups.csMilitaryPracticeArea,
        };

        public static bool AreaForWhichSpecialConditionExistIsWarning(S101Feature f)
        {
            return f != null && f.FeatureCatalogueCode != null && specialConditionAreas.Contains(f.FeatureCatalogueCode);
        }

        // --- alert priority of a feature found on a route

        /// <summary>
        /// The rule of RouteMonitoringDevice.GetAlertPriority for an S-57 feature: a danger area,
        /// line or point is an alarm, an area for which special conditions exist a warning, any
        /// other feature low.
        /// </summary>
        public static AlertPriority GetAlertPriority(Feature f)
        {
            var result = AlertPriority.Low;
            switch (f.GeometricPrimitive)
            {
                case IHOGeometricPrimitive.GM_Surface:
                    if (ENCValidator.DangerAreas.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    else if (ENCValidator.IsAreaForWhichSepecialConditionExists(f))
                        result = AlertPriority.Warning;
                    break;
                case IHOGeometricPrimitive.GM_Curve:
                    if (ENCValidator.DangerLines.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    break;
                case IHOGeometricPrimitive.GM_Point:
                    if (ENCValidator.DangerPoints.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The same rule for an S-101 feature, by its feature code: DangerFeatures, DangerLines
        /// and DangerPoints are alarms, the areas for which special conditions exist warnings.
        /// </summary>
        public static AlertPriority GetAlertPriority(S101Feature f)
        {
            var result = AlertPriority.Low;
            switch (f.GeometricPrimitive)
            {
                case GeometricPrimitive.Surface:
                    if (DangerFeatures.Contains(f.FeatureCatalogueCode))
                        result = AlertPriority.Alarm;
                    else if (AreaForWhichSpecialConditionExistIsWarning(f))
                        result = AlertPriority.Warning;
                    break;
                case GeometricPrimitive.Curve:
                    if (DangerLines.Contains(f.FeatureCatalogueCode))
                        result = AlertPriority.Alarm;
                    break;
                case GeometricPrimitive.Point:
                    if (DangerPoints.Contains(f.FeatureCatalogueCode))
                        result = AlertPriority.Alarm;
                    break;
            }
            return result;
        }
    }
}
