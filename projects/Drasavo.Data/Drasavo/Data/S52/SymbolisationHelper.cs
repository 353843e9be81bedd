using System;
using System.Linq;
using System.Collections.Generic;
using Drasavo.Data.IHO;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System.Globalization;

namespace Drasavo.Data.S52
{
    /// <summary>
    /// Helper methods that retrieve information used in S-52 portrayal.
    /// </summary>
    public class SymbolisationHelper
    {
        // Depth is encoded as double with -10000 as unknown (from the old days when
        // this was an IEEE-32 value, so more or less -s.infinity, the chosen value is
        // preserved as a constant for backward compatibility.
        public const Int32 cUnknownNumeric = -10000;
        public const Int32 cInfinite = 2147483647;

        IHOENCDataModel model;
        ICellStaticData staticData;

        /// <summary>
        /// Without staticData no caching takes place and every lookup goes to the model.
        /// </summary>
        public SymbolisationHelper( IHOENCDataModel model, ICellStaticData staticData = null )
        {
            this.model = model;
            this.staticData = staticData;
        }

        /// <summary>
        /// Performs an DEPCNT.01, DEPCNT.02 or WRECKS.02 query.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public DepthQueryResult QueryDepth( Feature feature )
        {
            DepthQueryResult result = new DepthQueryResult();

            double obstruction_seabed_depth = cUnknownNumeric;
            double obstruction_least_depth = cUnknownNumeric;
            bool do_depcnt = true;

            switch ( feature.GeoObjectLabel )
            {
                case GeoObjectLabel.OBSTRN:
                    feature.GetEnumAttribute<CATOBS>( IHOAttribute.CATOBS, ref result.catobs );
                    break;
                case GeoObjectLabel.UWTROC:
                    feature.GetEnumAttribute<CATOBS>( IHOAttribute.CATOBS, ref result.catobs );
                    break;
                case GeoObjectLabel.WRECKS:
                    // Wrecks skip the obstruction rules and use the CATWRK rules in QueryWreck.
                    do_depcnt = false;
                    feature.GetEnumAttribute<CATWRK>( IHOAttribute.CATWRK, ref result.catwrk );
                    break;
                // Other labels give null, so callers must check the result before use.
                default:
                    // Not supported!
                    return null;
            }

            feature.GetEnumAttribute<WATLEV>( IHOAttribute.WATLEV, ref result.watlev );
            result.valsou = feature.GetStringAttribute( IHOAttribute.VALSOU );
            double value;

            // Invariant culture makes the decimal point parse the same on every locale. An
            // unparseable VALSOU falls through to the area lookup.
            if ( result.HasVALSOU && double.TryParse( result.valsou, NumberStyles.Number, CultureInfo.InvariantCulture, out value ) )
            {
                // Return simplest result where the VALSOU attribute has been populated for these two cases.
                result.depth_value = value;
                return result;
            }

            // When depth is unknown we use the magic in cUnknownNumeric.
            obstruction_seabed_depth = cUnknownNumeric;
            obstruction_least_depth = cUnknownNumeric;

            // If has no or incomplete VALSOU - perform DEPVAL02 calculation i.e. use the least depth in
            // the depth areas underlying this point object
            DEPVAL02( feature, result, out obstruction_least_depth, out obstruction_seabed_depth );

            // Only a depth kept by DEPVAL02 is used directly. Otherwise the attribute rules
            // decide, and wrecks follow a different path from obstructions and rocks.
            if ( obstruction_least_depth != cUnknownNumeric )
            {
                // If any depth calculated by DEPVAL02 above, use it.
                result.depth_value = obstruction_least_depth;
            }
            else
                if ( do_depcnt )
                QueryObstruction( feature, result );
            else
                QueryWreck( feature, result, obstruction_least_depth, obstruction_seabed_depth );

            return result;
        }

        public UnderwaterHazard UnderwaterHazardType( Feature feature, double safetyContour, DepthQueryResult depthQuery )
        {
            // Deeper than the safety contour is never a hazard.
            if ( depthQuery.depth_value > safetyContour )
                return UnderwaterHazard.NoHazard;

            // EXPSOU stays UNKNOWN when the attribute is absent, so the shoaler-than check below
            // does not fire.
            EXPSOU expsou = EXPSOU.UNKNOWN;
            feature.GetEnumAttribute( IHOAttribute.EXPSOU, ref expsou );

            if ( expsou == EXPSOU.SHOALER_THAN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA )
                return UnderwaterHazard.BelowWaterInOwnShipSafeWater;

            Predicate<Feature> drying = ( Feature f ) =>
            {
                // Depth areas, dredged areas and unsurveyed areas.
                return f.GeoObjectLabel == GeoObjectLabel.DEPARE
                    || f.GeoObjectLabel == GeoObjectLabel.DRGARE
                    || f.GeoObjectLabel == GeoObjectLabel.UNSARE;
            };

            // Reuses the areas DEPVAL02 already stored, which avoids a second spatial lookup. The
            // list is null when QueryDepth returned early on VALSOU.
            IEnumerable<Feature> underlying = depthQuery.underlying != null
                ? depthQuery.underlying.Where( ( f ) => drying( f ) )
                : Underlying( feature, drying );

            // True when any underlying area with a DRVAL1 lies at or deeper than the safety
            // contour, meaning the hazard sits in own ship's safe water.
            bool checkLt = underlying.Any( ( f ) =>
                                {
                                    double metric = cUnknownNumeric;
                                    // If it exists.
                                    // If it's at or deeper than the current safety contour.
                                    return f.GetDoubleAttribute( IHOAttribute.DRVAL1, ref metric )
                                        && metric >= safetyContour;
                                } );

            // Any underlying unsurveyed area counts as well.
            checkLt |= underlying.Any( ( f ) => f.GeoObjectLabel == GeoObjectLabel.UNSARE );

            if ( checkLt )
            {
                // Features that dry or show at high water are reported as above water, even in
                // safe water.
                if ( depthQuery.watlev == WATLEV.PartlySubmergedAtHighWater
                    || depthQuery.watlev == WATLEV.AlwaysDry )
                    return UnderwaterHazard.AboveWaterInOwnShipSafeWater;

                return UnderwaterHazard.BelowWaterInOwnShipSafeWater;
            }

            // Check for lesser depth in underlying Drvals
            if ( !underlying.Any( ( f ) =>
                {
                    double metric = cUnknownNumeric;
                    return f.GetDoubleAttribute( IHOAttribute.DRVAL1, ref metric )
                        && metric >= 0 // Drying heights are ignored
                        && metric < safetyContour;
                } ) )
                return UnderwaterHazard.NoHazard;

            // The same watermark split applies in shallow water.
            if ( depthQuery.watlev == WATLEV.PartlySubmergedAtHighWater
                || depthQuery.watlev == WATLEV.AlwaysDry )
                return UnderwaterHazard.AboveWaterInShallowWater;

            return UnderwaterHazard.BelowWaterInShallowWater;
        }

        // DEPCNT.01 look u the CATOBS and WATLEV information.
        private void QueryObstruction( Feature feature, DepthQueryResult query )
        {
            // At this point the value used depends on the CATOBS and WATLEV attributes:
            // -- if CATOBS is 6 (foul area) return 1cm
            // -- if WATLEV is 3 (always under water) return 1cm
            // {OBSTRN07}
            // -- if WATLEV is 5 (awash) return 0
            // {OBSTRN03}
            // -- if WATLEV is something else return -15
            // {OBSTRN01}

            if ( query.catobs == CATOBS.FoulArea )
            {
                // A foul area takes precedence over any WATLEV value.
                query.depth_value = 0.01d;
                return;
            }

            switch ( query.watlev )
            {
                // Always-submerged obstructions get 1 cm, which places them just below the
                // surface.
                case WATLEV.AlwaysUnderWaterSubmerged: query.depth_value = 0.01d; break; // S52 OBSTRN07
                case WATLEV.Awash: query.depth_value = 0.0d; break; // S52 OBSTRN03
                default: query.depth_value = -15.0d; break; // OBSTRN01
            }
        }

        // As DEPCNT.01 but with WRECKS.02 - uses the CATWRK attribute.
        private void QueryWreck( Feature feature, DepthQueryResult query, double least_depth, double seabed_depth )
        {
            switch ( query.catwrk )
            {
                case CATWRK.NonDangerousWreck:
                    // Used when no seabed depth came from the underlying areas, or when the
                    // derived value is shallower.
                    query.depth_value = 20.1;

                    if ( seabed_depth != cUnknownNumeric )
                    {
                        // Worked example: a seabed depth of 90 gives 90 - 66 = 24, which replaces
                        // 20.1; a seabed depth of 80 gives 14, below 20.1, so 20.1 stays.
                        least_depth = seabed_depth - 66d;
                        if ( least_depth >= 20.1 )
                            query.depth_value = least_depth;
                    }

                    break;
                case CATWRK.Unknown:
                    switch ( query.watlev )
                    {
                        // Unlike obstructions, a wreck of unknown category that is always
                        // submerged gets 0 rather than 1 cm.
                        case WATLEV.AlwaysUnderWaterSubmerged: query.depth_value = 0d; break; // OBSTRN07
                        case WATLEV.Awash: query.depth_value = 0d; break; // S52 OBSTRN03
                        default: query.depth_value = -15.0d; break;
                    }
                    break;
                default:
                    // Any other wreck category is treated as the dangerous case, using the same
                    // -15 fallback as obstructions.
                    query.depth_value = -15.0d;
                    break;
            };
        }

        // DEPVAL02
        // IHO RECOMMENDED METHOD OF DETERMINING WATER DEPTHS FOR PORTRAYAL
        private void DEPVAL02( Feature callingFeature, DepthQueryResult query, out double least_depth, out double seabed_depth )
        {
            // Both outputs start as unknown, so a feature without underlying areas leaves them
            // unknown.
            least_depth = cUnknownNumeric;
            seabed_depth = cUnknownNumeric;

            // The depth areas, dredged areas and unsurveyed areas underlying the feature
            // supply a depth in place of a specific value for the wreck or obstruction.
            query.underlying = Underlying( callingFeature, ( Feature f ) =>
                 f.GeoObjectLabel == GeoObjectLabel.UNSARE
                || f.GeoObjectLabel == GeoObjectLabel.DEPARE
                || f.GeoObjectLabel == GeoObjectLabel.DRGARE );

            // Find first or least depth.
            foreach ( Feature feature in query.underlying )
            {
                // If any is an unsurveyed area, sets depth to unknown.
                if ( feature.GeoObjectLabel == GeoObjectLabel.UNSARE )
                {
                    // An unsurveyed area makes the depth unknown, whatever other areas are
                    // present.
                    least_depth = cUnknownNumeric;
                    break;
                }

                double metric = cUnknownNumeric;
                if ( !feature.GetDoubleAttribute( IHOAttribute.DRVAL1, ref metric ) )
                    continue;

                if ( least_depth == cUnknownNumeric )
                {
                    least_depth = metric;
                    continue;
                }

                // Else keeps the minimum.
                if ( least_depth < metric )
                    continue;

                least_depth = metric;
            }

            if ( least_depth != cUnknownNumeric )
            {
                EXPSOU expsou = EXPSOU.UNKNOWN;
                callingFeature.GetEnumAttribute<EXPSOU>( IHOAttribute.EXPSOU, ref expsou );

                // The seabed depth keeps the area depth even when the least depth is reset below,
                // so QueryWreck still receives it.
                seabed_depth = least_depth;

                // The least depth is kept only for features always under water whose
                // EXPSOU is within or deeper than the range of the surrounding depth area.
                if ( query.watlev == WATLEV.AlwaysUnderWaterSubmerged )
                {
                    switch ( expsou )
                    {
                        case EXPSOU.WITHIN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA:
                        case EXPSOU.DEEPER_THAN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA:
                            return;
                    }
                }

                // Reached when the feature is not always under water or EXPSOU is neither within
                // nor deeper. The least depth becomes unknown, so the caller falls back to the
                // CATOBS, CATWRK and WATLEV rules.
                least_depth = cUnknownNumeric;
            }
        }

        // Retrieves and caches underlying and overlying features for any call/context.
        // There are more performant/lower overhead ways we can do this, but the Map
        // returns performance more than good enough on a cached map.
        private IEnumerable<Feature> Underlying( Feature testFeature, Predicate<Feature> test )
        {
            UInt64[] features = null;

            // When we have a cell save these features - they don't ever change, so this
            // massively speeds up repeated viewing of the same chart.
            if ( staticData == null || !staticData.UnderlyingFeatures( testFeature.Identifier, out features ) )
            {
                IEnumerable<Feature> underlying = model.Underlying( testFeature, IHOENCDataModel.UnderlyingTestCandidates );

                if ( staticData != null )
                {
                    // Identifiers are stored before the predicate is applied, which keeps the
                    // cache independent of any one filter.
                    IEnumerable<UInt64> identifiers = underlying.Select( ( f ) => f.Identifier );
                    staticData.AddUnderlyingFeatures( testFeature.Identifier, identifiers );
                }

                // ToList materialises the result, so repeated Any calls do not rerun the model
                // query.
                return underlying.Where( ( f ) => test( f ) ).ToList();
            }
            else
            {
                // We have a cache.
                List<Feature> underlying = new List<Feature>();

                foreach ( UInt64 identifier in features )
                {
                    // Cached identifiers are resolved through the model on every call; only the
                    // spatial query is skipped.
                    Feature candidate = model.FindFeatureObject( identifier );

                    if ( test( candidate ) )
                        underlying.Add( candidate );
                }

                return underlying;
            }
        }
    }
}
