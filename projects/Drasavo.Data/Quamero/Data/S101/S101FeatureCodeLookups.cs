using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using System;

namespace Quamero.Data.S101
{
    public static class S101FeatureCodeLookups
    {
        public const string csDepthArea = "DepthArea";
        public const string csDredgedArea = "DredgedArea";
        public const string csDepthContour = "DepthContour";
        public const string csQualityOfBathymetricData = "QualityOfBathymetricData";
        public const string csVirtualAISAidToNavigation = "VirtualAISAidToNavigation";
        public const string csDiscolouredWater = "DiscolouredWater";
        public const string csCautionArea = "CautionArea";
        public const string csMilitaryPracticeArea = "MilitaryPracticeArea";
        public const string csSeaplaneLandingArea = "SeaplaneLandingArea";
        public const string csAnchorageArea = "AnchorageArea";
        public const string csMarineFarmCulture = "MarineFarmCulture";
        public const string csRadioCallingInPoint = "RadioCallingInPoint";
        public const string csRestrictedArea = "RestrictedArea";
        public const string csLandArea = "LandArea";
        public const string csFloatingDock = "FloatingDock";
        public const string csHulk = "Hulk";
        public const string csPontoon = "Pontoon";
        public const string csShorelineConstruction = "ShorelineConstruction";
        public const string csUnsurveyedArea = "UnsurveyedArea";
        public const string csAnchorBerth = "AnchorBerth";
        public const string csCardinalBeacon = "CardinalBeacon";
        public const string csIsolatedDangerBeacon = "IsolatedDangerBeacon";
        public const string csLateralBeacon = "LateralBeacon";
        public const string csSafeWaterBeacon = "SafeWaterBeacon";
        public const string csSpecialPurposeGeneralBeacon = "SpecialPurposeGeneralBeacon";
        public const string csCardinalBuoy = "CardinalBuoy";
        public const string csInstallationBuoy = "InstallationBuoy";
        public const string csIsolatedDangerBuoy = "IsolatedDangerBuoy";
        public const string csLateralBuoy = "LateralBuoy";
        public const string csSafeWaterBuoy = "SafeWaterBuoy";
        public const string csSpecialPurposeGeneralBuoy = "SpecialPurposeGeneralBuoy";
        public const string csBridge = "Bridge";
        public const string csSpanFixed = "SpanFixed";
        public const string csSpanOpening = "SpanOpening";
        public const string csCableOverhead = "CableOverhead";
        public const string csConveyor = "Conveyor";
        public const string csDaymark = "Daymark";
        public const string csFishingFacility = "FishingFacility";
        public const string csIceArea = "IceArea";
        public const string csLightFloat = "LightFloat";
        public const string csLightVessel = "LightVessel";
        public const string csLightAllAround = "LightAllAround";
        public const string csLogPond = "LogPond";
        public const string csOffshorePlatform = "OffshorePlatform";
        public const string csOilBarrier = "OilBarrier";
        public const string csPile = "Pile";
        public const string csPipelineOverhead = "PipelineOverhead";
        public const string csPylonBridgeSupport = "PylonBridgeSupport";
        public const string csUnderwaterAwashRock = "UnderwaterAwashRock";
        public const string csCableArea = "CableArea";
        public const string csDeepWaterRoutePart = "DeepWaterRoutePart";
        public const string csDumpingGround = "DumpingGround";
        public const string csFairway = "Fairway";
        public const string csPrecautionaryArea = "PrecautionaryArea";
        public const string csTerritorialSeaArea = "TerritorialSeaArea";
        public const string csTrafficSeparationSchemeCrossing = "TrafficSeparationSchemeCrossing";
        public const string csTrafficSeparationSchemeLanePart = "TrafficSeparationSchemeLanePart";
        public const string csTrafficSeparationSchemeRoundabout = "TrafficSeparationSchemeRoundabout";
        public const string csFoulGround = "FoulGround";
        public const string csObstruction = "Obstruction";
        public const string csWreck = "Wreck";
        public const string csSounding = "Sounding";
        public const string csDepthNoBottomFound = "DepthNoBottomFound";
        public const string csCanal = "Canal";
        public const string csCategoryOfCanal = "categoryOfCanal";

        /// <summary>
        /// Result of a double-valued attribute lookup. Sucess is false when the feature is not of
        /// the right type or lacks the attribute; Value is then 0 unless a method says otherwise.
        /// </summary>
        public struct S101AttributeLookupResult
        {
            public bool Sucess;
            public double Value;
            public S101AttributeLookupResult(bool b, double value = 0)
            {
                Sucess = b;
                Value = value;
            }
        }

        /// <summary>
        /// Integer counterpart of S101AttributeLookupResult, used for depth contour values.
        /// </summary>
        public struct S101AttributeLookupResultInt32
        {
            public bool Sucess;
            public int Value;
            public S101AttributeLookupResultInt32(bool b, Int32 value = 0)
            {
                Sucess = b;
                Value = value;
            }
        }

        /// <summary>
        /// Minimum depth of a DepthArea or DredgedArea, read from depthRangeMinimumValue. Any other
        /// feature type, or a missing attribute, gives Sucess false and Value 0.
        /// </summary>
        public static S101AttributeLookupResult MinimumDepth(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csDepthArea || s101Feature.FeatureCatalogueCode == csDredgedArea)
            {
                Double value = 0;
                if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csDepthRangeMinimumValue, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else
                {
                    return new S101AttributeLookupResult(false, 0);
                }
            }
            else
            {
                return new S101AttributeLookupResult(false, 0);
            }
        }

        /// <summary>
        /// Vertical clearance of a Bridge, SpanFixed or SpanOpening. The attributes are tried in
        /// order: verticalClearanceValue, then verticalClearanceFixed, then
        /// verticalClearanceClosed. The first one found wins, so reordering these branches changes
        /// which clearance is reported when a feature carries more than one.
        /// </summary>
        public static S101AttributeLookupResult VerticalClearance(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csBridge || s101Feature.FeatureCatalogueCode == csSpanFixed ||
                s101Feature.FeatureCatalogueCode == csSpanOpening)
            {
                Double value = 0;
                if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csVerticalClearance, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csVerticalClearanceFixed, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csVerticalClearanceClose, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else
                {
                    return new S101AttributeLookupResult(false, 0);
                }
            }
            else
            {
                return new S101AttributeLookupResult(false, 0);
            }
        }

        /// <summary>
        /// Horizontal clearance width of a Canal. Any other feature type, or a missing attribute,
        /// gives Sucess false and Value 0.
        /// </summary>
        public static S101AttributeLookupResult HorizontalClearance(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csCanal)
            {
                Double value = 0;
                if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csHorizontalClearanceWidth, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else
                {
                    return new S101AttributeLookupResult(false, 0);
                }
            }
            else
            {
                return new S101AttributeLookupResult(false, 0);
            }
        }

        /// <summary>
        /// Value of a Sounding feature. On a missing attribute the returned Value is whatever
        /// TryGetDoubleAttribute left in the ref variable, not a forced 0 as in the other lookups.
        /// </summary>
        public static S101AttributeLookupResult Sounding(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csSounding)
            {
                Double value = 0;
                if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csValueOfSounding, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else
                {
                    return new S101AttributeLookupResult(false, value);
                }
            }
            else
            {
                return new S101AttributeLookupResult(false, 0);
            }
        }

        /// <summary>
        /// Horizontal position uncertainty of a QualityOfBathymetricData feature. A direct
        /// horizontalPositionUncertainty attribute takes precedence. Otherwise the zone of
        /// confidence category is mapped to a fixed value, for example A1 to 5, A2 to 20, B to 50,
        /// and C, D and U to 500.
        /// </summary>
        public static S101AttributeLookupResult HorizontalPositionUncertainty(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csQualityOfBathymetricData)
            {
                // The starting value 500 only matters if TryGetDoubleAttribute leaves the ref
                // untouched; on failure this branch never returns it.
                Double value = 500;
                if (s101Feature.TryGetDoubleAttribute(S101AttributeCodeLookups.csHorizontalPositionUncertainty, ref value))
                {
                    return new S101AttributeLookupResult(true, value);
                }
                else
                {
                    S101Attribute zoneOfConfidence = s101Feature.Attributes.Find(a => a.FeatureCatalogueCode == S101AttributeCodeLookups.csZoneOfConfidence);
                    if (zoneOfConfidence != null)
                    {
                        // Find returns null when zoneOfConfidence has no
                        // categoryOfZoneOfConfidenceInData sub-attribute, and reading .Value would
                        // then throw. A non-numeric value fails TryParse and falls through to the
                        // unsuccessful result.
                        if (Int32.TryParse(zoneOfConfidence.SubAttributes.Find(a => a.FeatureCatalogueCode == S101AttributeCodeLookups.csCategoryOfZoneOfConfidenceInData).Value, out Int32 id))
                        {
                            switch ((CATZOC)id)
                            {
                                case CATZOC.Zone_of_confidence_A1:
                                    return new S101AttributeLookupResult(true, 5);

                                case CATZOC.Zone_of_confidence_A2:
                                    return new S101AttributeLookupResult(true, 20);

                                case CATZOC.Zone_of_confidence_B:
                                    return new S101AttributeLookupResult(true, 50);

                                case CATZOC.Zone_of_confidence_C:
                                case CATZOC.Zone_of_confidence_D:
                                case CATZOC.Zone_of_confidence_U:
                                    return new S101AttributeLookupResult(true, 500);

                                // Any category outside the listed zones yields Sucess false.
                                default:
                                    break;
                            }
                        }
                    }
                    return new S101AttributeLookupResult(false, 0);
                }
            }
            return new S101AttributeLookupResult(false, 0);
        }

        /// <summary>
        /// Contour depth of a DepthContour as an integer. A missing-digit or fractional value such
        /// as "10.5" returns Sucess false.
        /// </summary>
        public static S101AttributeLookupResultInt32 DepthContour(S101Feature s101Feature)
        {
            if (s101Feature.FeatureCatalogueCode == csDepthContour)
            {
                S101Attribute s101Attribute = s101Feature.Attributes.Find(a => a.FeatureCatalogueCode == S101AttributeCodeLookups.csValueOfDepthContour);
                if (s101Attribute != null)
                {
                    if (Int32.TryParse(s101Attribute.Value, out int intValue))
                    {
                        return new S101AttributeLookupResultInt32(true, intValue);
                    }
                }
            }
            return new S101AttributeLookupResultInt32(false, 0);
        }

        public static class S101AttributeCodeLookups
        {
            public const string csDepthRangeMinimumValue = "depthRangeMinimumValue";
            public const string csDepthRangeMaximumValue = "depthRangeMaximumValue";
            public const string csValueOfDepthContour = "valueOfDepthContour";
            public const string csCategoryOfZoneOfConfidenceInData = "categoryOfZoneOfConfidenceInData";
            public const string csCategoryOfRestrictedArea = "categoryOfRestrictedArea";
            public const string csRestriction = "restriction";
            public const string csScaleMinimum = "scaleMinimum";
            public const string csValueOfSounding = "valueOfSounding";
            public const string csHorizontalDistanceUncertainty = "horizontalDistanceUncertainty";
            public const string csHorizontalClearanceWidth = "horizontalClearanceWidth";
            public const string csVerticalClearance = "verticalClearanceValue";
            public const string csVerticalClearanceFixed = "verticalClearanceFixed";
            public const string csVerticalClearanceClose = "verticalClearanceClosed";
            public const string csColour = "colour";
            public const string csHorizontalPositionUncertainty = "horizontalPositionUncertainty";
            public const string csZoneOfConfidence = "zoneOfConfidence";
            public const string csCategoryOfLateralMark = "categoryOfLateralMark";
        }

        /// <summary>
        /// Always returns true, whatever the feature.
        /// </summary>
        public static bool DisplayHazardIndication(IFeature feature)
        {
            return true;
        }

        public static class S101AlertCodeLookups
        {
            public const string csSafetyContour = "SafetyContour";
            public const string csProAre = "ProAre";
            public const string csNavHazard = "NavHazard";
        }

        public static class S101AlertMsgLookups
        {
            public const string csCrossingSafetyContourMsg = "CrossingSafetyContourMsg";
            public const string csCrossingProhAreMsg = "CrossingProhAreMsg";
            public const string csCrossingNavHazardsMsg = "CrossingNavHazardsMsg";
        }
    }
}
