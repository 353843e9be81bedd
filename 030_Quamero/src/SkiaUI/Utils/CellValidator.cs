using System.Collections.Generic;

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
    }
}
