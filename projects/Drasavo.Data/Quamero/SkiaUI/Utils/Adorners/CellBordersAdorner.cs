/*
 * Draws the coverage outlines of known chart datasets on a Skia canvas, colored by product type
 * and, for S57, S-101 and CM93, by usage band. Render picks which datasets to draw. By default it
 * takes every entry with coverage bounds in the database manager's dictionary, and the per-product
 * Show flags decide which known types appear. Once DisplayFilteredItems has supplied a list, it
 * draws just that list and bypasses the flags. DisplayDataSetItem labels each cell at its
 * projected top-left and bottom-right corners when the view is zoomed in far enough, then strokes
 * an outline path. That path comes from CreateBoundaryPathFromDataSetDiscovery, which parses a
 * cell's coverage line string once per cell name and caches the points.
 */
using System.Collections.Generic;
using Drasavo.Data.ENC;
using Drasavo.IO.Spatial;

using Quamero.Data.IHO;
using Quamero.Data.S100;
using Quamero.Data.S101;

using Quamero.SkiaUI.CM93CellProvider;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;

using SkiaSharp;

using static System.Net.Mime.MediaTypeNames;


namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// IsEnabled and GISView come from AdornerBase; GISView supplies both the pixel projection of
    /// geographic points and the ViewScale that gates labels.
    /// </summary>
    public class CellBordersAdorner : AdornerBase
    {

        /// <summary>
        /// Pixel width of the outline stroke; each branch applies it only after the labels are
        /// drawn, so it widens outlines but not label text.
        /// </summary>
        public float StrokeWidth { get; set; } = 3f;
        /// <summary>
        /// Alpha byte (0–255) for the translucent second pass drawn over S57 and S-101 cells; the
        /// default 15 gives about 15/255 ≈ 6% opacity.
        /// </summary>
        public byte Alpah { get; set; } = 15; 



        /// <summary>
        /// Font size given to the SKFont that each drawn dataset creates and disposes.
        /// </summary>
        public float TextSize { get; set; } = 20f;

        /// <summary>
        /// Labels are drawn only while GISView.ViewScale is at or below this value: with the
        /// default 2,000,000, a scale of 1,500,000 shows cell names and 5,000,000 hides them.
        /// </summary>
        public double TextDisplayScale { get; set; } = 2000000.0;

        /// <summary>
        /// Parsed outlines keyed by lower-cased cell name, so "ABC" and "abc" share one entry;
        /// entries are added but never removed here, so the first parsed outline for a name is
        /// reused on every later frame.
        /// </summary>
        private Dictionary<string, List<GPoint>> cellOutlineCache = new Dictionary<string, List<GPoint>>();

        public CellBordersAdorner(Quamero.GlobeViewer.GlobeView.IGISView gISView, S100_DatabaseManager s100_DatabaseManager) : base(gISView)
        {
            this.s100_DatabaseManager = s100_DatabaseManager;

        }

        /// <summary>
        /// Null means draw every known cell; a non-null list replaces that with exactly these
        /// datasets.
        /// </summary>
        private List<S100_DatasetDiscovery> customIFiltertems;
        private S100_DatabaseManager s100_DatabaseManager;

        /// <summary>
        /// Switches Render between modes: a list draws just those items with every product flag
        /// bypassed, and null returns to drawing all known cells. The list is held by reference, so
        /// later changes to it show on the next render.
        /// </summary>
        public void DisplayFilteredItems(List<S100_DatasetDiscovery> items)
        {
            this.customIFiltertems = items;
        }

        public override void Render(SKCanvas sKCanvas)
        {
            if (!IsEnabled)
                return;

            // In all-cells mode the nested dictionary is walked key by key; datasets lacking
            // DataCoverage or its Bounds are skipped because both the outline and the label
            // positions are computed from those bounds.
            if (this.customIFiltertems == null) //Just draw all the currently known cells
            {
                foreach (string key in S100_DatabaseManager.S100DataDictionary.Keys)
                {
                    // Only the inner values, the discovery records, are used; keys at both levels
                    // serve just for iteration.
                    foreach (S100_DatasetDiscovery ds in S100_DatabaseManager.S100DataDictionary[key].Values)
                    {
                        if (ds.DataCoverage != null && ds.DataCoverage.Bounds != null)
                        {
                            // With showall false the Show flags decide, so with every flag at its
                            // false default only datasets of unrecognised product type are drawn.
                            DisplayDataSetItem(sKCanvas, ds, false);

                        }
                    }
                }

            }
            else
            {
                // Custom items get no coverage check here; one without coverage throws inside
                // DisplayDataSetItem and is skipped by its catch.
                DisplayCustomItems(sKCanvas); //Just draw the custom cells

            }
        }



        /// <summary>
        /// Exposes the manager passed to the constructor; Render and the S-101 branch both read
        /// through it.
        /// </summary>
        public S100_DatabaseManager S100_DatabaseManager { get => s100_DatabaseManager; }

        /// <summary>
        /// Per-product switches consulted only in all-cells mode; the custom list and the default
        /// branch ignore them.
        /// </summary>
        public bool ShowS57 { get; set; } = false;
        public bool ShowCM93 { get; set; } = false;

        public bool Show101 { get; set; } = false;
        public bool Show102 { get; set; } = false;
        public bool Show104 { get; set; } = false;
        public bool Show111 { get; set; } = false;

        public bool ShowUDC { get; set; } = false;

        private void DisplayCustomItems(SKCanvas sKCanvas)
        {
            if (this.customIFiltertems != null)
            {
                foreach (S100_DatasetDiscovery ds in this.customIFiltertems)
                {
                    DisplayDataSetItem(sKCanvas, ds, true);
                }
            }
        }
        /// <summary>
        /// Chooses drawing style from ds.ProductTypeString; each branch creates and disposes its
        /// own paints and font, draws the cell name twice when ViewScale allows, then strokes the
        /// outline. Any exception in the method is swallowed, so a failing dataset draws nothing or
        /// only part of itself, and the caller's loop carries on.
        /// </summary>
        private void DisplayDataSetItem(SKCanvas sKCanvas, S100_DatasetDiscovery ds, bool showall = false)
        {
            try
            {
                // Matched exactly and case-sensitively: "S57" and "CM93" have no hyphen while the
                // S-1xx types do, so a value of "S101" would land in the default branch.
                string pt = ds.ProductTypeString;
                switch (pt)
                {
                    case "S57":
                        if (this.ShowS57 || showall)
                        {
                            // The usage band that picks the color comes from an S57CellInfo built
                            // from the discovery record.
                            S57CellInfo ci = new Quamero.Data.S101.S57CellInfo(ds);
                            if (ci != null)
                            {
                                // paint strokes both outline and text; disputedBoundeaPaint keeps
                                // SKPaint's default fill style, so its pass tints the cell
                                // interior with the Alpah-faded color.
                                using (var paint = new SKPaint())
                                using (var disputedBoundeaPaint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {
                                    // Each band selects a named palette color from
                                    // S101SkiaExtension, and any other band falls to CHBLK; both
                                    // paints get the same hue, the second with only its alpha
                                    // replaced.
                                    switch (ci.UsageBand)
                                    {
                                        case Drasavo.Data.ENC.UsageBand.Coastal:
                                            paint.Color = S101SkiaExtension.GetPaint("CHRED").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHRED").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Approach:
                                            paint.Color = S101SkiaExtension.GetPaint("CHGRN").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHGRN").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Harbour:
                                            paint.Color = S101SkiaExtension.GetPaint("RESBL").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("RESBL").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Berthing:
                                            paint.Color = S101SkiaExtension.GetPaint("CHBRN").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHBRN").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.General:
                                            paint.Color = S101SkiaExtension.GetPaint("CURSR").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CURSR").Color.WithAlpha(Alpah);
                                            break;

                                        case Drasavo.Data.ENC.UsageBand.Overview:
                                            paint.Color = S101SkiaExtension.GetPaint("CHMGF").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHMGF").Color.WithAlpha(Alpah);
                                            break;

                                        default:
                                            paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHBLK").Color.WithAlpha(Alpah);
                                            break;

                                    }


                                    // Stroke style makes the text draw as outlined glyphs; width 1
                                    // keeps labels thin before the outline width is applied.
                                    paint.IsStroke = true;
                                    paint.StrokeWidth = 1f;

                                    // Both label anchors are pixel points projected from the
                                    // bounds, so each cell is named at two opposite corners.
                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    // Set after the text so StrokeWidth only widens the outline.
                                    paint.StrokeWidth = StrokeWidth;
                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        // Outline first, then the translucent fill pass over the
                                        // same path.
                                        sKCanvas.DrawPath(path, paint);
                                        sKCanvas.DrawPath(path, disputedBoundeaPaint);
                                    }
                                }
                            }
                        }
                        break;
                    case "CM93":
                        {
                            if (this.ShowCM93 || showall)
                            {
                                // IntendedUsage exists only on the CM93DatasetDiscovery subtype;
                                // any other record with product type "CM93" fails this cast and is
                                // not drawn.
                                CM93DatasetDiscovery ci = ds as CM93DatasetDiscovery;
                                if (ci != null)
                                {
                                    using (var paint = new SKPaint())
                                    using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                    {
                                        // IntendedUsage is a byte, so each UsageBand value is cast
                                        // to byte for comparison; colors follow the S57 mapping.
                                        switch (ci.IntendedUsage)
                                        {
                                            case (byte)Drasavo.Data.ENC.UsageBand.Coastal:
                                                paint.Color = S101SkiaExtension.GetPaint("CHRED").Color;
                                                break;
                                            case (byte)Drasavo.Data.ENC.UsageBand.Approach:
                                                paint.Color = S101SkiaExtension.GetPaint("CHGRN").Color;
                                                break;
                                            case (byte)Drasavo.Data.ENC.UsageBand.Harbour:
                                                paint.Color = S101SkiaExtension.GetPaint("RESBL").Color;
                                                break;
                                            case (byte)Drasavo.Data.ENC.UsageBand.Berthing:
                                                paint.Color = S101SkiaExtension.GetPaint("CHBRN").Color;
                                                break;
                                            case (byte)Drasavo.Data.ENC.UsageBand.General:
                                                paint.Color = S101SkiaExtension.GetPaint("CURSR").Color;
                                                break;

                                            case (byte)Drasavo.Data.ENC.UsageBand.Overview:
                                                paint.Color = S101SkiaExtension.GetPaint("CHMGF").Color;
                                                break;

                                            default:
                                                paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;
                                                break;

                                        }


                                        // Only the stroke paint exists in this branch, so CM93
                                        // cells get an outline without the translucent interior.
                                        paint.IsStroke = true;

                                        var pts = GetTLBRPoints(ds);
                                        if (this.GISView.ViewScale <= TextDisplayScale)
                                        {
                                            sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                            sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                        }
                                        paint.StrokeWidth = StrokeWidth;
                                        using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                        {
                                            sKCanvas.DrawPath(path, paint);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "S-101":
                        {
                            if (this.Show101 || showall)
                            {
                                // S101CellInfo needs the dataset's base file path from the
                                // manager, as well as the discovery record, to supply the usage
                                // band.
                                string baseFilePath = S100_DatabaseManager.GetBaseFilePath(ds);
                                S101CellInfo ci = new Quamero.Data.S101.S101CellInfo(ds, baseFilePath);
                                using (var paint = new SKPaint())
                                using (var disputedBoundeaPaint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {
                                    // Same band-to-color mapping as S57, including the translucent
                                    // fill pass.
                                    switch (ci.UsageBand)
                                    {
                                      case Drasavo.Data.ENC.UsageBand.Coastal:
                                            paint.Color = S101SkiaExtension.GetPaint("CHRED").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHRED").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Approach:
                                            paint.Color = S101SkiaExtension.GetPaint("CHGRN").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHGRN").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Harbour:
                                            paint.Color = S101SkiaExtension.GetPaint("RESBL").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("RESBL").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.Berthing:
                                            paint.Color = S101SkiaExtension.GetPaint("CHBRN").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHBRN").Color.WithAlpha(Alpah);
                                            break;
                                        case Drasavo.Data.ENC.UsageBand.General:
                                            paint.Color = S101SkiaExtension.GetPaint("CURSR").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CURSR").Color.WithAlpha(Alpah);
                                            break;

                                        case Drasavo.Data.ENC.UsageBand.Overview:
                                            paint.Color = S101SkiaExtension.GetPaint("CHMGF").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHMGF").Color.WithAlpha(Alpah);
                                            break;

                                        default:
                                            paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;
                                            disputedBoundeaPaint.Color = S101SkiaExtension.GetPaint("CHBLK").Color.WithAlpha(Alpah);
                                            break;

                                    }


                                    paint.IsStroke = true;

                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    paint.StrokeWidth = StrokeWidth;
                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        sKCanvas.DrawPath(path, paint);
                                        sKCanvas.DrawPath(path, disputedBoundeaPaint);
                                    }
                                }
                            }
                        }
                        break;

                    case "S-102":
                        {
                            if (this.Show102 || showall)
                            {
                                using (var paint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {

                                    // S-102 cells use one fixed color whatever their usage band.
                                    paint.Color = S101SkiaExtension.GetPaint("RESGR").Color;



                                    paint.IsStroke = true;

                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    paint.StrokeWidth = StrokeWidth;

                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        sKCanvas.DrawPath(path, paint);
                                    }
                                }
                            }
                        }
                        break;

                    case "S-104":
                        {
                            if (this.Show104 || showall)
                            {
                                using (var paint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {

                                    // S-104 cells likewise use a single fixed color.
                                    paint.Color = S101SkiaExtension.GetPaint("CHYLW").Color;



                                    paint.IsStroke = true;

                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    paint.StrokeWidth = StrokeWidth;
                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        sKCanvas.DrawPath(path, paint);
                                    }
                                }
                            }
                        }
                        break;

                    case "S-111":
                        {
                            if (this.Show111 || showall)
                            {
                                using (var paint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {

                                    // S-111, UDC and the fallback branch all draw in CHBLK, so
                                    // these types look the same on screen and differ only in which
                                    // Show flag enables them.
                                    paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;



                                    paint.IsStroke = true;

                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    paint.StrokeWidth = StrokeWidth;

                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        sKCanvas.DrawPath(path, paint);
                                    }
                                }
                            }
                        }
                        break;


                    case "UDC":
                        {
                            if (this.ShowUDC || showall)
                            {
                                using (var paint = new SKPaint())
                                using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                                {

                                    paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;



                                    paint.IsStroke = true;

                                    var pts = GetTLBRPoints(ds);
                                    if (this.GISView.ViewScale <= TextDisplayScale)
                                    {
                                        sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                        sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                                    }
                                    paint.StrokeWidth = StrokeWidth;

                                    using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                                    {
                                        sKCanvas.DrawPath(path, paint);
                                    }
                                }
                            }
                        }
                        break;

                    // Unrecognised product types are drawn in CHBLK with no flag check, in both
                    // modes.
                    default:
                        using (var paint = new SKPaint())
                        using (var textfont = new SKFont(Quamero.SkiaUI.GlobeViewer.AdornerHelper.GetSKTypeface("Arial"), TextSize, 1, 0))
                        {

                            paint.Color = S101SkiaExtension.GetPaint("CHBLK").Color;



                            paint.IsStroke = true;

                            var pts = GetTLBRPoints(ds);
                            if (this.GISView.ViewScale <= TextDisplayScale)
                            {
                                sKCanvas.DrawText(ds.CellName, pts.Item1, textfont, paint);
                                sKCanvas.DrawText(ds.CellName, pts.Item2, textfont, paint);
                            }
                            paint.StrokeWidth = StrokeWidth;
                            using (SKPath path = CreateBoundaryPathFromDataSetDiscovery(ds))
                            {
                                sKCanvas.DrawPath(path, paint);
                            }
                        }
                        break;
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Builds the pixel-space path for a dataset's coverage. It uses the cached or freshly
        /// parsed line-string outline when one exists, otherwise the four corners of its bounds.
        /// The caller disposes the returned path.
        /// </summary>
        private SKPath CreateBoundaryPathFromDataSetDiscovery(S100_DatasetDiscovery ds)
        {
            GBounds b = ds.DataCoverage.Bounds.GBounds;
            var guiTopLeft = this.GISView.GetPixelPoint(b.TopLeft);
            var guiBottomRight = this.GISView.GetPixelPoint(b.BottomRight);
            var topLeftPoint = new SKPoint(guiTopLeft.X, guiTopLeft.Y);
            var BottomRightPoint = new SKPoint(guiBottomRight.X, guiBottomRight.Y);


            List<GPoint> cellOutline;
            // On a cache hit the stored points are used without rereading LineString.
            if (!cellOutlineCache.TryGetValue(ds.CellName.ToLowerInvariant(), out cellOutline))
            {
                if (!(string.IsNullOrEmpty(ds.DataCoverage.LineString)))
                {

                    // LinestringFormatLatLong is static and read by every parse, so it is set just
                    // for this call; the Contains test is case-sensitive and matches "FR" anywhere
                    // in the name.
                    GPoint.LinestringFormatLatLong = !ds.CellName.Contains("FR");//The French files ALWAYS have their outlines in LONG LAT form

                    cellOutline = GPoint.CreatePointsFromLineString(ds.DataCoverage.LineString);
                    // Stored under the same lower-cased key used for the lookup, so the next frame
                    // skips parsing.
                    cellOutlineCache[ds.CellName.ToLowerInvariant()] = cellOutline;

                    //Enure other files read correctly
                    GPoint.LinestringFormatLatLong = true;
                }

            }
            // With no line string the outline is the bounds rectangle, corners ordered top-left,
            // top-right, bottom-right, bottom-left. It is rebuilt on each call rather than cached,
            // and it takes precedence over any cached entry for the same name.
            if (string.IsNullOrEmpty(ds.DataCoverage.LineString))
            {
                cellOutline = new List<GPoint>();
                cellOutline.Add(new GPoint(b.TopLeft.x, b.TopLeft.y));
                cellOutline.Add(new GPoint(b.TopRight.x, b.TopRight.y));
                cellOutline.Add(new GPoint(b.BottomRight.x, b.BottomRight.y));
                cellOutline.Add(new GPoint(b.BottomLeft.x, b.BottomLeft.y));
            }



            // A ShapeConverter bound to the current view is made on each call so the returned
            // SKPath reflects the view's current projection.
            ShapeConverter sc = new Quamero.SkiaUI.GlobeViewer.ShapeConverter(this.GISView);

            return sc.CreatePathFromPoints(cellOutline, true);
        }

        /// <summary>
        /// Projects the bounds' top-left and bottom-right corners to pixels for label placement;
        /// DataCoverage.Bounds is read directly, so callers need coverage to be present.
        /// </summary>
        private (SKPoint, SKPoint) GetTLBRPoints(S100_DatasetDiscovery ds)
        {
            GBounds b = ds.DataCoverage.Bounds.GBounds;
            var guiTopLeft = this.GISView.GetPixelPoint(b.TopLeft);
            var guiBottomRight = this.GISView.GetPixelPoint(b.BottomRight);
            var topLeftPoint = new SKPoint(guiTopLeft.X, guiTopLeft.Y);
            var BottomRightPoint = new SKPoint(guiBottomRight.X, guiBottomRight.Y);
            return (topLeftPoint, BottomRightPoint);
        }

    }


}
