/*
 * Builds the display layers for one bathymetry grid. CreateImageProvider first fills the float
 * working grid s102Grid with depths. When a timestamp is given and overlapping water-level grids
 * exist, it adds their heights for that time. GenerateImages and GenerateContour then read that
 * grid to produce coloured pixel buffers and the safety contour. Colours come from palette entries
 * read once in the constructor, and depth limits come from S102DisplaySettings, which must be set
 * before images or contour are made. Turning on Use3DBathymetryImage hill-shades the grid once and
 * switches S102Illuminator's shared Config to its single-colour preset.
 */
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.Data.S104;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class S102ReadingsInterpolator
    {
        private readonly SKColor cVeryShallow;
        private readonly SKColor cMediumShallow;
        private readonly SKColor cMediumDeep;
        private readonly SKColor cDeep;
        private readonly SKColor cNearlyNoGo;
        private readonly SKColor cNoGo;
        /// <summary>
        /// baseGrid keeps the source depths and, once illuminated, the per-node intensity. s102Grid
        /// is the adjusted copy that colouring and contouring read.
        /// </summary>
        private readonly BathymetryCoverage baseGrid;
        private readonly float[,] s102Grid;
        /// <summary>
        /// wlGrids holds every overlapping water-level grid found by the last timestamped request.
        /// wlGrid is set only when exactly one was found.
        /// </summary>
        private List<WaterLevel> wlGrids;
        private WaterLevel wlGrid;
        private readonly S100CellManager s100CellManager;
        private bool use3DBathymetryImage;
        private bool isIlluminated;

        public S102ReadingsInterpolator(BathymetryCoverage grid, S100CellManager s100CellManager)
        {
            this.Start = grid.origin;
            Nx = grid.NX;
            Ny = grid.NY;
            Dx = grid.Dx;
            Dy = grid.Dy;
            this.baseGrid = grid;
            // Has the same shape as Values and is indexed [row, column].
            this.s102Grid = new float[grid.Values.GetLength(0), grid.Values.GetLength(1)];
            this.s100CellManager = s100CellManager;

            // SKColor is a value type, so later palette changes do not reach an existing instance.
            cVeryShallow = "DEPVS".GetPaint().Color;
            cMediumShallow = "DEPMS".GetPaint().Color;
            cMediumDeep = "DEPMD".GetPaint().Color;
            cDeep = "DEPDW".GetPaint().Color;
            if (S102DisplaySettings != null)
            {
                cNearlyNoGo = "CHYLW".GetPaint().Color.WithAlpha(((int)S102DisplaySettings.Alpha).GetAlpha());
                cNoGo = "CHRED".GetPaint().Color.WithAlpha(((int)S102DisplaySettings.Alpha).GetAlpha());
            }
            else
            {
                cNearlyNoGo = "CHYLW".GetPaint().Color.WithAlpha(25.GetAlpha());
                cNoGo = "CHRED".GetPaint().Color.WithAlpha(25.GetAlpha());
            }
        }

        public GM_Point Start { get; private set; }
        public int Nx { get; private set; }
        public int Ny { get; private set; }
        public double Dx { get; private set; }
        public double Dy { get; private set; }
        public S102DisplaySettings S102DisplaySettings { get; set; }

        public S100CellManager S100CellManager => s100CellManager;


        public bool Use3DBathymetryImage
        {
            get => use3DBathymetryImage;

            set
            {
                use3DBathymetryImage = value;
                // Illumination is computed at most once per instance, and switching the flag off
                // does not restore the previous Config.
                if (use3DBathymetryImage && !isIlluminated)
                {
                    CalculateIlluminationIntensity();
                }
            }
        }

        public bool ApplyWaterLevelAdjustment { get; set; }

        private void CalculateIlluminationIntensity()
        {
            // Writes intensities into baseGrid in place and sets the static Config, which affects
            // every other user of S102Illuminator.
            S102Illuminator.CalculateIntensity(this.baseGrid);
            S102Illuminator.Config = S102Illuminator.MONO;
            isIlluminated = true;
        }

        /// <summary>
        /// generateImages and generateContour select which outputs are filled. s102Grid is refilled
        /// before either output is generated.
        /// </summary>
        public ImageProvider CreateImageProvider(int? timestamp = default, bool generateImages = true,
            bool generateContour = true)
        {
            var imageProvider = new ImageProvider(Nx, Ny);

            if (timestamp.HasValue)
            {
                // With a timestamp, water-level grids are chosen by bounding-box overlap. No
                // overlapping grid means no provider is returned, one grid uses index mapping, and
                // two or more use per-point lookup over the first two only.
                var baseBounds = baseGrid.GetBounds();
                this.wlGrids = S100CellManager.S104LayerProvider.WaterLevelDictionary.Values
                    .Where(wl => wl.GetBounds().Intersects(baseBounds)).ToList();
                if (wlGrids.Count == 0)
                    return null;
                if (wlGrids.Count == 1)
                {
                    this.wlGrid = wlGrids[0];
                    CreateAdjustedS102Coverage(timestamp.Value);
                }
                else
                {
                    CreateOverlappedAdjustedS102Coverage(timestamp.Value);
                }
            }
            else
            {
                CreateS102Coverage();
            }
            if (generateImages)
            {
                GenerateImages(imageProvider);
            }

            if (generateContour)
            {
                GenerateContour(imageProvider);
            }
           
            return imageProvider;
        }
        
        private void GenerateImages(ImageProvider provider)
        {
            var w = baseGrid.NX;
            var h = baseGrid.NY;
            // Builds four RGBA buffers with four bytes per node in blue, green, red, alpha order.
            // Bytes left at zero are fully transparent.
            var imageBytes = new byte[w * h * 4];
            var image3DBytes = new byte[w * h * 4];
            var noGoImage = new byte[w * h * 4];
            var safetyContourImage = new byte[w * h * 4];

            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    // A node whose colour lookup throws is skipped, leaving its bytes at zero.
                    try
                    {
                        var depth = s102Grid[y, x];
                        // Only one of the 2D and 3D colours is computed. The other buffer stays
                        // zero and is not handed to the provider, so its getter returns null.
                        var colour3D = Use3DBathymetryImage
                            ? GetColour3D(depth, baseGrid.Values[y, x].illuminationIntensity)
                            : SKColors.Transparent;
                        var colour2D = Use3DBathymetryImage ? SKColors.Transparent : GetColour2D(depth);
                        
                        var noGoColour = GetColourNoGo2D(depth);
                        var safetyContourColour = GetColourSafeCtr2D(depth);
                        // set row in reverse order
                        var p = ((h - 1 - y) * w * 4 + x * 4);
                        if (p < imageBytes.Length)
                        {
                            if (Use3DBathymetryImage)
                            {
                                image3DBytes[p] = colour3D.Blue;
                                image3DBytes[p + 1] = colour3D.Green;
                                image3DBytes[p + 2] = colour3D.Red;
                                image3DBytes[p + 3] = colour3D.Alpha;
                            }
                            else
                            {
                                imageBytes[p] = colour2D.Blue;
                                imageBytes[p + 1] = colour2D.Green;
                                imageBytes[p + 2] = colour2D.Red;
                                imageBytes[p + 3] = colour2D.Alpha;
                            }

                            noGoImage[p] = noGoColour.Blue;
                            noGoImage[p + 1] = noGoColour.Green;
                            noGoImage[p + 2] = noGoColour.Red;
                            noGoImage[p + 3] = noGoColour.Alpha;

                            safetyContourImage[p] = safetyContourColour.Blue;
                            safetyContourImage[p + 1] = safetyContourColour.Green;
                            safetyContourImage[p + 2] = safetyContourColour.Red;
                            safetyContourImage[p + 3] = safetyContourColour.Alpha;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            if (Use3DBathymetryImage)
                provider.Base3DImageBytes = image3DBytes;
            else
                provider.BaseImageBytes = imageBytes;
            provider.NoGoImageBytes = noGoImage;
            provider.SafetyContourImageBytes = safetyContourImage;
        }

        private void GenerateContour(ImageProvider provider)
        {
            var contourBuilder = new S102ContourBuilder(s102Grid, baseGrid.origin, baseGrid.Dx, baseGrid.Dy,
                (float) baseGrid.FillValue);
            contourBuilder.SampleRate = 5;

            // Traces lines at SafetyContourDepth over the adjusted depths. S102DisplaySettings
            // must be set, or this line throws.
            var safetyContourLines = contourBuilder.BuildContours((float)S102DisplaySettings.SafetyContourDepth);

            provider.S102Contour = safetyContourLines;
        }

        private void CreateS102Coverage()
        {
            var w = baseGrid.NX;
            var h = baseGrid.NY;
            for (var y = 0; y < h; y++)
            {
                for (var x = 0; x < w; x++)
                {
                    s102Grid[y, x] = baseGrid.Values[y, x].depth;
                }
            }
        }

        private void CreateAdjustedS102Coverage(int timestamp)
        {
            var w = baseGrid.NX;
            var h = baseGrid.NY;
            var gridFillValue = baseGrid.FillValue;
            // Maps base node indices onto water-level cells using the ratio of the spacings plus
            // an origin offset, truncated to an index. For example, base Dx 1 at X 100 over a grid
            // with Dx 5 at X 90 gives xAdjust 2 and scale 0.2, so node 7 reads column int(3.4)=3.
            var dxScaleFactor = baseGrid.Dx / wlGrid.Dx;
            var dyScaleFactor = baseGrid.Dy / wlGrid.Dy;
            var xAdjust = (baseGrid.origin.X - wlGrid.origin.X) / wlGrid.Dx;
            var yAdjust = (baseGrid.origin.Y - wlGrid.origin.Y) / wlGrid.Dy;

            // Any exception ends the adjustment silently and leaves s102Grid holding whatever was
            // written so far.
            try
            {
                // Starts from plain depths, so nodes without a water-level reading keep their
                // depth.
                CreateS102Coverage();
                // If the timestamp has no readings, the depths stay unadjusted.
                if (wlGrid.Values.TryGetValue(timestamp, out var wlReadings))
                {
                    for (var y = 0; y < h; y++)
                    {
                        var yWlIndex =  (int)(yAdjust + y * dyScaleFactor);

                        for (var x = 0; x < w; x++)
                        {
                            // Fill nodes are left at the fill value so that the colour methods
                            // still treat them as no data.
                            if (s102Grid[y, x] != gridFillValue)
                            {
                                    var xWlIndex = (int)(xAdjust + x * dxScaleFactor);
                                    // Nodes that map outside the water-level grid, and nodes whose
                                    // reading is null or a fill value, stay unadjusted.
                                    if (xWlIndex >= 0 && yWlIndex >= 0 && xWlIndex < wlGrid.NX && yWlIndex < wlGrid.NY)
                                    {
                                        var reading = wlReadings[yWlIndex, xWlIndex];
                                        if (reading != null && reading.waterLevelHeight != WaterLevel.FillValue)
                                            this.s102Grid[y, x] += reading.waterLevelHeight;
                                    }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        
        private void CreateOverlappedAdjustedS102Coverage(int timestamp)
        {
            var w = baseGrid.NX;
            var h = baseGrid.NY;
            var gridFillValue = baseGrid.FillValue;
            var wlGrid1 = wlGrids[0];
            var wlGrid2 = wlGrids[1];

            try
            {
                for (var y = 0; y < h; y++)
                {
                    // Node positions are in geographic units: the origin plus the index times the
                    // spacing.
                    var readingY = baseGrid.origin.Y + (y * baseGrid.Dy);
                    for (var x = 0; x < w; x++)
                    {
                        s102Grid[y, x] = baseGrid.Values[y, x].depth;
                        if (s102Grid[y, x] != gridFillValue)
                        {
                            var readingX = baseGrid.origin.X + (x * baseGrid.Dx);
                            var wlValue = 0f;
                            
                            // check if contained in either wl grid1 or grid2 and get wl value
                            if (IsPointInGrid(readingX, readingY, wlGrid1))
                                wlValue = GetWlValue(readingX, readingY, wlGrid1, timestamp);
                            else if (IsPointInGrid(readingX, readingY, wlGrid2))
                                wlValue = GetWlValue(readingX, readingY, wlGrid2, timestamp);
                            
                            // The first grid wins where both grids contain the node, and a node
                            // outside both gets 0 added.
                            s102Grid[y, x] += wlValue;

                        }
                    }
                }
            }
            catch
            {
            }
        }

        private bool IsPointInGrid(double x, double y, WaterLevel g)
        {
            // The bounds are half-open, so a point on the far edge counts as outside. This keeps
            // the truncated indices in GetWlValue below NX and NY when the spacing is positive.
            return x >= g.origin.X && x< g.origin.X + g.NX * g.Dx && y >= g.origin.Y && y < g.origin.Y + g.NY * g.Dy;
        }

        private float GetWlValue(double worldX, double worldY, WaterLevel g, int ts)
        {
            var x = (int) ((worldX - g.origin.X) / g.Dx);
            var y = (int) ((worldY - g.origin.Y) / g.Dy);
            // A grid with no readings for ts gives no adjustment.
            if (!g.Values.TryGetValue(ts, out var readings))
                return 0;
            var reading = readings[y, x];
            if (reading == null || reading.waterLevelHeight == WaterLevel.FillValue)
                return 0;
            return reading.waterLevelHeight;
        }

        public SKColor GetColour2D(double depth)
        {
            var fill = baseGrid.FillValue;
            // Any depth at or above FillValue counts as no data and is drawn transparent. Every
            // colour method below opens with the same test.
            if (depth >= fill)
                return SKColors.Transparent;

            var vs = S102DisplaySettings.VeryShallowWater;
            var ms = S102DisplaySettings.MediumShallowWater;
            var md = S102DisplaySettings.MediumDeepWater;

            var nogo = S102DisplaySettings.NoGoDepth;
            var nearlyNogo = S102DisplaySettings.NearlyNoGoDepth;

            // Bands run from shallow to deep, and no-go and nearly-no-go depths also get the
            // very-shallow colour. For example, with limits 2, 5 and 10, a depth of 7 gets
            // cMediumDeep and a depth of 12 gets cDeep.
            if (depth <= nogo)
                return cVeryShallow;
            if (depth <= nearlyNogo)
                return cVeryShallow;

            if (depth <= vs)
                return cVeryShallow;
            if (depth <= ms)
                return cMediumShallow;
            if (depth <= md)
                return cMediumDeep;

            return cDeep;
        }

        public SKColor GetColourNoGo2D(double depth)
        {
            var fill = baseGrid.FillValue;
            if (depth >= fill)
                return SKColors.Transparent;

            var nogo = S102DisplaySettings.NoGoDepth;
            var nearlyNogo = S102DisplaySettings.NearlyNoGoDepth;

            // Depths at or below NoGoDepth are drawn red, depths up to NearlyNoGoDepth are drawn
            // yellow, and deeper depths are transparent. The no-go limit is tested first.
            if (depth <= nogo)
                return cNoGo;

            if (depth <= nearlyNogo)
                return cNearlyNoGo;

            return SKColors.Transparent;
        }

        public SKColor GetColourSafeCtr2D(double depth)
        {
            var fill = baseGrid.FillValue;
            if (depth >= fill)
                return SKColors.Transparent;

            var ms = S102DisplaySettings.MediumShallowWater;

            // Marks every node at or shallower than MediumShallowWater in the no-go colour, and
            // leaves deeper nodes clear.
            if (depth <= ms)
                return cNoGo;

            return SKColors.Transparent;
        }

        public SKColor GetColour3D(double depth, double intensity)
        {
            var fill = baseGrid.FillValue;
            if (depth >= fill)
                return SKColors.Transparent;

            // Without a single colour, each of the four depth-band colours is shaded by the node's
            // stored intensity.
            if (S102Illuminator.Config?.MonoColour == null)
            {
                // use depth scale for colouring terrain
                var vs = S102DisplaySettings.VeryShallowWater;
                var ms = S102DisplaySettings.MediumShallowWater;
                var md = S102DisplaySettings.MediumDeepWater;

                if (depth <= vs)
                    return S102Illuminator.GetColour(cVeryShallow, intensity);
                if (depth <= ms)
                    return S102Illuminator.GetColour(cMediumShallow, intensity);
                if (depth <= md)
                    return S102Illuminator.GetColour(cMediumDeep, intensity);

                return S102Illuminator.GetColour(cDeep, intensity);
            }

            // use brightness for monocolouring
            // brightness buckets
            var brightVs = S102DisplaySettings.VeryShallowWater;
            var brightMs = S102DisplaySettings.MediumShallowWater;
            var brightMd = S102DisplaySettings.MediumDeepWater;
            // There are six brightness bands: the three limits plus the midpoints between them.
            // For example, limits 2, 10 and 30 give midpoints 6 and 20, so depth 8 takes
            // BRIGHTNESS[2] = 0.4 and depth 25 takes BRIGHTNESS[4] = 0.8.
            var vsToMsRange = (brightVs + brightMs) * 0.5;
            var msToMdRange = (brightMs + brightMd) * 0.5;

            double brightness;
            if (depth <= brightVs)
                brightness = S102Illuminator.BRIGHTNESS[0];
            else if (depth <= vsToMsRange)
                brightness = S102Illuminator.BRIGHTNESS[1];
            else if (depth <= brightMs)
                brightness = S102Illuminator.BRIGHTNESS[2];
            else if (depth <= msToMdRange)
                brightness = S102Illuminator.BRIGHTNESS[3];
            else if (depth <= brightMd)
                brightness = S102Illuminator.BRIGHTNESS[4];
            else
                brightness = S102Illuminator.BRIGHTNESS[5];

            var monoColour = S102Illuminator.Config.MonoColour.Value;
            return S102Illuminator.GetColour(monoColour, intensity, brightness);
        }
    }
}
