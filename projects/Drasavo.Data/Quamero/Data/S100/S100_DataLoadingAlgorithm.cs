/*
 * Chooses which S-100 datasets to load for a viewport and display scale, backed by geometry and
 * scale-band helpers. Each dataset's coverage polygon becomes an SKPath, and the viewport
 * rectangle is shrunk by boolean difference against those paths until nothing is left. Scale
 * denominators become fifteen reciprocal bands when the type is initialized. A dataset's bands
 * come from its minimum and maximum display scales and are cached on the dataset.
 * SelectDataCoverages walks from the viewport's band toward band 1, and AreaIsCovered reports
 * whether its most recent call emptied the viewport.
 */
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Quamero.Data.S100
{
    /// <summary>
    /// This algorithm is described in S101 Appendix 8.8.3.14.8.
    /// </summary>
    public class S100_DataLoadingAlgorithm
    {
        private IGISView gISView;
        /// <summary>
        /// Builds a closed four-corner polygon from the bounds in the order left-top, left-bottom,
        /// right-bottom, right-top; the caller owns and must dispose the returned path.
        /// </summary>
        static public SKPath GreatPath(Drasavo.IO.Spatial.GBounds viewPort)
        {
            SKPoint[] gPoints = new SKPoint[4];
            gPoints[0] = new SKPoint((float)viewPort.left, (float)viewPort.top);
            gPoints[1] = new SKPoint((float)viewPort.left, (float)viewPort.bottom);
            gPoints[2] = new SKPoint((float)viewPort.right, (float)viewPort.bottom);
            gPoints[3] = new SKPoint((float)viewPort.right, (float)viewPort.top);
            SKPath viewPortPath = new SKPath();
            viewPortPath.AddPoly(gPoints, true);
            return viewPortPath;
        }

        static public SKPath CreatePathFromDataSetDiscovery(S100_DatasetDiscovery item)
        {
            SKPath path = new SKPath();
            // Vertices keep their line-string order and are closed into one polygon.
            List<GM_Point> coordinates = GM_Point.CreatePointsFromLineString(item.DataCoverage.LineString);
            SKPoint[] gPoints = new SKPoint[coordinates.Count];
            int i = 0;
            foreach (GM_Point c in coordinates)
            {
                gPoints[i] = new SKPoint(c.X, c.Y);
                i++;
            }

            path.AddPoly(gPoints, true);

            // S-102 coverage is replaced by the axis-aligned bounding box of its polygon, so the
            // area later subtracted from the viewport is at least as large as the outline.
            if (item.ProductSpecification.ProductIdentifier == "S-102")
            {
                SKPath modifiedPath = new SKPath();
                modifiedPath.AddRect(path.Bounds);
                return modifiedPath;
            }

            return path;
        }

        /// <summary>
        /// Subtracts each coverage in turn from the viewport path and returns true as soon as no
        /// points remain; an empty set or any leftover area gives false.
        /// </summary>
        public bool IsCoveredBy(SKPath viewPortPath, HashSet<S100_DatasetDiscovery> s101ProductsInView)
        {
            foreach (S100_DatasetDiscovery item in s101ProductsInView)
            {
                using (SKPath path = CreatePathFromDataSetDiscovery(item))
                {
                    viewPortPath = viewPortPath.Op(path, SKPathOp.Difference);
                    if (viewPortPath.PointCount == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 1/scale divided into ranges is the approach used to
        /// select display geometry by scale in S101 and S100
        /// enc datasets. Note that the scale number for a given
        /// range is derived from the usage band.
        /// </summary>
        static public ConcurrentDictionary<int, ScaleBand> ScaleBands { get; private set; }

        /// <summary>
        /// Maps a minimum-scale denominator to a usage band from 1 to 6, with higher bands for
        /// smaller denominators. The thresholds are exclusive upper limits, so both 60000 and
        /// exactly 45000 give 5.
        /// </summary>
        static public int GetUsageBandFromMinScale(double minScale)
        {
            if (minScale < 45000)
            {
                return 6;
            }
            if (minScale < 90000)
            {
                return 5;
            }
            if (minScale < 180000)
            {
                return 4;
            }
            if (minScale < 350000)
            {
                return 3;
            }
            if (minScale < 700000)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Takes a scale denominator and returns the band whose reciprocal range holds 1/scale. For
        /// 50000, sc is 0.00002, which lies in band 8 between 1/90000 and 1/45000. Denominators
        /// above 10,000,000 give 1, and those of 1000 or less give 15.
        /// </summary>
        static public int GetScaleBand(double scale)
        {
            double sc = 1.0 / scale;
            if (sc < ScaleBands[1].MaximumScale)
            {
                //greater than overview
                return 1;
            }
            // Starts at 2 because band 1's MinimumScale is NaN, and any comparison with NaN is
            // false.
            for (var i = 2; i <= 15; i++)
            {
                //overview, general, coastal, approach, harbour, berthing?
                if (ScaleBands[i].MinimumScale <= sc && sc < ScaleBands[i].MaximumScale)
                {
                    return i;
                }
            }
            //berthing and harbour
            return 15;
        }

        /// <summary>
        /// Returns every band whose reciprocal range overlaps the dataset's display range from
        /// 1/MinimumDisplayScale up to 1/MaximumDisplayScale. A dataset shown between 1:90000 and
        /// 1:22000 gives bands 8 and 9. Bands 7 and 10 only touch an endpoint, so they are left
        /// out.
        /// </summary>
        public List<int> GetScaleBands(S100_DatasetDiscovery item)
        {
            // The list is computed once and stored on the dataset, so later changes to its display
            // scales are not picked up.
            if (item.ScaleBandsCache == null)
            {
                var bands = new List<int>();
                var dsSC = 1.0 / item.DataCoverage.MinimumDisplayScale;
                var deSC = 1.0 / item.DataCoverage.MaximumDisplayScale;
                if (dsSC < ScaleBands[1].MaximumScale)
                {
                    bands.Add(1);
                }
                for (var i = 2; i <= 15; i++)
                {
                    var ds = Math.Max(dsSC, ScaleBands[i].MinimumScale);
                    var de = Math.Min(deSC, ScaleBands[i].MaximumScale);
                    if (ds < de)
                    {
                        bands.Add(i);
                    }
                }
                item.ScaleBandsCache = bands;
            }
            return item.ScaleBandsCache;
        }

        /// <summary>
        /// Set by SelectDataCoverages and read through AreaIsCovered; it belongs to the instance,
        /// so it reflects only the latest selection.
        /// </summary>
        private bool covered = false;
        /// <summary>
        /// Returns the datasets that fill the viewport, starting with the finest applicable band.
        /// Within a band, datasets are visited by CellName, so the same input yields the same
        /// selection. A dataset is added whenever it carries the current band, whether or not its
        /// coverage overlaps the remaining area.
        /// </summary>
        public HashSet<S100_DatasetDiscovery> SelectDataCoverages(
            IEnumerable<S100_DatasetDiscovery> productsInView,
            double scale,
            Drasavo.IO.Spatial.GBounds viewPortBounds)
        {
            HashSet<S100_DatasetDiscovery> ret = new HashSet<S100_DatasetDiscovery>();
            covered = false;
            SKPath viewPortPath = GreatPath(viewPortBounds);
            try
            {
                //step 1 do big scale bands first
                int scaleBand = GetScaleBand(scale);
                while (scaleBand > 0)
                {
                    foreach (S100_DatasetDiscovery item in productsInView.OrderBy(p => { return p.CellName; }))
                    {
                        var bands = GetScaleBands(item);
                        var index = bands.IndexOf(scaleBand);
                        if (index > -1)
                        {
                            ret.Add(item);
                            using (SKPath path = CreatePathFromDataSetDiscovery(item))
                            {
                                // Op yields a new path that becomes the remainder; a null result
                                // ends the search with covered left false.
                                viewPortPath = viewPortPath.Op(path, SKPathOp.Difference);
                            }
                            if (viewPortPath == null)
                            {
                                break;
                            }
                        }
                        // Stops scanning this band once the viewport is fully covered.
                        if (viewPortPath.PointCount == 0)
                        {
                            break;
                        }
                    };
                    if (viewPortPath != null)
                    {
                        if (viewPortPath.PointCount == 0)
                        {
                            covered = true;
                            return ret;
                        }
                    }
                    else
                    {
                        return ret;
                    }
                    // Falls back to the next coarser band to fill what is still uncovered; after
                    // band 1 the method returns with covered still false.
                    scaleBand--;
                    if (scaleBand == 0)
                    {
                        return ret;
                    }
                }
            }
            finally
            {
                viewPortPath?.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Appends every coverage contour into one new path without merging overlaps; the caller
        /// owns the result.
        /// </summary>
        public SKPath GetDataCoverage(List<S100_DatasetDiscovery> productsInView)
        {
            SKPath ret = new SKPath();
            foreach (S100_DatasetDiscovery item in productsInView)
            {
                using (SKPath path = CreatePathFromDataSetDiscovery(item))
                {
                    ret.AddPath(path);
                }
            }
            return ret;
        }

        public bool AreaIsCovered
        {
            get
            {
                return covered;
            }
        }

        /// <summary>
        /// Appends the next band, whose maximum is 1/scale and whose minimum is the previous band's
        /// maximum. Calls must come in descending denominator order, as in the static constructor,
        /// so that each band's range is non-empty.
        /// </summary>
        static private void AddScale(double scale)
        {
            int index = ScaleBands.Count + 1;
            ScaleBand band = new ScaleBand() {Index=index,MaximumScale = 1.0 / scale };
            if (index > 1)
            {
                band.MinimumScale = ScaleBands[index-1].MaximumScale;
            }
            else
            {
                band.MinimumScale = double.NaN;
            }
            ScaleBands.TryAdd(band.Index,band);
        }

        // scale denominators of the start and end of each scale range
        static S100_DataLoadingAlgorithm()
        {
            ScaleBands = new ConcurrentDictionary<int, ScaleBand>();
            // Band 1 ends at 1/10,000,000, and band 15 spans 1/2000 to 1/1000.
            AddScale(10000000.0);
            AddScale(3500000.0);
            AddScale(1500000.0);
            AddScale(700000.0);
            AddScale(350000.0);
            AddScale(180000.0);
            AddScale(90000.0);
            AddScale(45000.0);
            AddScale(22000.0);
            AddScale(12000.0);
            AddScale(8000.0);
            AddScale(4000.0);
            AddScale(3000.0);
            AddScale(2000.0);
            AddScale(1000.0);
        }

        /// <summary>
        /// Calls to these methods are removed at compile time unless the DEBUGx symbol is defined.
        /// </summary>
        [Conditional("DEBUGx")]
        private void dla_log(string message)
        {
        }

        [Conditional("DEBUGx")]
        private void dla_details(string message)
        {
        }
    }

    /// <summary>
    /// Holds one scale band as reciprocals of denominators. The lookups treat MinimumScale as
    /// inclusive and MaximumScale as exclusive, and band 1's MinimumScale is NaN.
    /// </summary>
    public class ScaleBand
    {
        public int Index;
        public double MaximumScale;
        public double MinimumScale;
    }
}
