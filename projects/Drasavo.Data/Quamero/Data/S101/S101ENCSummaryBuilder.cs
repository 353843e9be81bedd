/*
 * Builds a Summary of an S101ENCDataModel with one pass over its features and a second pass over
 * its data coverage features. The first pass merges each feature's shape bounds per Identifier and
 * sets aside DataCoverage features. For obstructions, awash rocks and wrecks, it also records
 * which depth, unsurveyed or dredged areas lie under them. The coverage shapes then become the
 * scale region shapes and supply the content bounds, with a fallback to the feature shapes when
 * they give no area.
 */
namespace Quamero.Data.S101
{
    using System.Collections.Generic;
    using System.Linq;
    using Drasavo.Data.ENC.SQLDB;
    using Drasavo.Data.IHO;
    using Drasavo.IO.SHP;
    using Drasavo.IO.Spatial;

    public class S101ENCSummaryBuilder
    {
        public S101ENCSummaryBuilder(S101ENCDataModel enc)
        {
            this.enc = enc;
        }
        S101ENCDataModel enc;
        public S101ENCDataModel ENC { get => enc; }

        public Summary Summarise(IENCUpdateLogger errorLog)
        {
            var summary = new Summary();
            var coverageFeatures = new List<S101Feature>();
            // Sized for the worst case of one entry per feature; when identifiers repeat, the
            // entries from boundsIndex onward stay default.
            var boundsSummaryEntries = new SummaryEntry[ENC.Features.Count];
            ulong boundsIndex = 0;

            var allFeaturesList = ENC.Features.Values.ToList<S101Feature>();

            var coverageMap = new Dictionary<ulong, ulong>();

            foreach (var s101Feature in allFeaturesList)
            {
                ulong lookupIndex = 0;
                // coverageMap maps an Identifier to its slot in boundsSummaryEntries. For
                // identifiers 7, 9, 7, the first 7 takes slot 0, 9 takes slot 1, and the second 7
                // extends slot 0.
                var result = coverageMap.TryGetValue(s101Feature.Identifier, out lookupIndex);
                GBounds shapeBounds = s101Feature.Shape.Bounds;
                if (result)
                {
                    boundsSummaryEntries[lookupIndex].bounds.Extend(shapeBounds);
                }
                else
                {
                    boundsSummaryEntries[boundsIndex].id = s101Feature.Identifier;
                    boundsSummaryEntries[boundsIndex].bounds = shapeBounds;
                    coverageMap[s101Feature.Identifier] = boundsIndex;
                    boundsIndex++;
                }

                switch (s101Feature.FeatureCatalogueCode)
                {
                    case "DataCoverage":
                        coverageFeatures.Add(s101Feature);
                        // DataCoverage features are only collected; continue skips the
                        // underlying-area check below.
                        continue;
                    default:
                        break;
                }

                switch (s101Feature.FeatureCatalogueCode)
                {
                    case "Obstruction":
                    case "UnderwaterAwashRock":
                    case "Wreck":
                        // Only these three codes look for underlying areas; every other code
                        // reaches the default case and moves on to the next feature.
                        var underlyingFeatures = Underlying(s101Feature, UnderlyingTestCandidates);
                        var sectionId = s101Feature.Identifier;
                        var underlyingIds = underlyingFeatures.Select(u => u.Identifier);
                        summary.StaticData.AddUnderlyingFeatures(sectionId, underlyingIds);
                        break;
                    default:
                        continue;
                }
            }

            var scamIndices = new int[coverageFeatures.Count];
            var sectionShapes = new Shape[scamIndices.Length];
            var contentBounds = GBounds.Empty;


            var i = default(ulong);
            foreach (var coverage in coverageFeatures)
            {
                // Every coverage region gets a scale index of 0.
                scamIndices[i] = 0;
                var shape = coverage.Shape;
                shape.Reduce();
                sectionShapes[i] = shape;
                i++;
                contentBounds.Extend(shape.Bounds);
            }

            // Double.Equals treats NaN as equal to NaN, so this branch runs when the coverage
            // shapes leave the content area as NaN.
            if (contentBounds.Area.Equals(double.NaN))
            {
                // Calculate the content bounds from the object shapes.
                foreach (var feature in allFeaturesList)
                {
                    var shapeBounds = feature.Shape.Bounds;
                    // A side that is still NaN takes the first value it sees; after that, left and
                    // bottom keep the smallest value and right and top the largest, and a side
                    // value of 0 never replaces a set one.
                    if (contentBounds.left.Equals(double.NaN) || (shapeBounds.left < contentBounds.left && shapeBounds.left != 0))
                    {
                        contentBounds.left = shapeBounds.left;
                    }
                    if (contentBounds.right.Equals(double.NaN) || (shapeBounds.right > contentBounds.right && shapeBounds.right != 0))
                    {
                        contentBounds.right = shapeBounds.right;
                    }
                    if (contentBounds.top.Equals(double.NaN) || (shapeBounds.top > contentBounds.top && shapeBounds.top != 0))
                    {
                        contentBounds.top = shapeBounds.top;
                    }
                    if (contentBounds.bottom.Equals(double.NaN) || (shapeBounds.bottom < contentBounds.bottom && shapeBounds.bottom != 0))
                    {
                        contentBounds.bottom = shapeBounds.bottom;
                    }
                }
            }

            summary.SetBoundsMap(boundsSummaryEntries);

            summary.CoverageCount = coverageFeatures.Count;
            summary.ScaleRegionShapes = sectionShapes;
            summary.RegionScales = scamIndices;
            summary.ContentBounds = contentBounds;
            return summary;
        }


        public IEnumerable<IFeature> Underlying(S101Feature testFeature, System.Predicate<S101Feature> test)
        {
            // The S101Feature test is wrapped as an IFeature predicate that rejects anything that
            // is not an S101Feature; a null test gives a null predicate.
            var query = new S101Query(null, test == null ? null : new System.Predicate<IFeature>(f => f is S101Feature s && test(s)));
            query.TestSetNonOverlapping = true;
            // The query depends on the tested feature's geometry; any primitive other than
            // Surface, Point or Curve returns an empty list.
            switch (testFeature.GeometricPrimitive)
            {
                case GeometricPrimitive.Surface:
                    return query.FeaturesIntersectingAreaFeature(testFeature);
                case GeometricPrimitive.Point:
                    return query.FeaturesContainingPointFeature(testFeature);
                case GeometricPrimitive.Curve:
                    return query.FeaturesIntersectingLineFeature(testFeature);
            }
            return new List<S101Feature>();
        }

        public static System.Predicate<S101Feature> UnderlyingTestCandidates = (f) => 
        f.FeatureCatalogueCode == "DepthArea" ||
        f.FeatureCatalogueCode == "UnsurveyedArea" ||
        f.FeatureCatalogueCode == "DredgedArea";
    }
}
