/*
 * Shows the contents of a navigation-warning file as a globe layer of labelled points, lines and
 * polygons. Setting IsVisible to true reads the file at FilePath and builds the shapes; setting it
 * to false resets the layer. Lines and areas share one presenter, created on first use from Pen,
 * which in turn is built by the PenProvider delegate. A theme change resets the layer, disposes
 * the paint and drops the presenter, then reloads when the layer is visible, so the shapes are
 * rebuilt with a paint made for the new theme.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils.LayerProviders;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using System;
using System.IO;
using GlobeViewer = Quamero.SkiaUI.Utils.GlobeViewer;

namespace Drasavo.UI.Utils.SkiaUI.LayerProviders
{
    public class MSILayerProvider : LayerProviderBase
    {
        private SKPaint pen;
        private SkiaGlobeObjectPresenter linePresenter;
        private MSIFile mSIFile;
        private MSILayerPointPresenter pointPresenter;

        private string filePath = string.Empty;
        public MSILayerProvider(GlobeViewer globeViewer)
            : base(globeViewer)
        {
            this.AddLayers();

            Layer.Name = "NavWarnings";

            pointPresenter = new MSILayerPointPresenter(globeViewer.GlobeController.GlobePresenter);

            // The subscription makes theme switches go through ThemeChanged, which rebuilds paint
            // and shapes.
            AdornerHelper.OnThemeChange += ThemeChanged;
        }

        public string FilePath
        {
            get => filePath; set { filePath = value; }
        }

        public Action OnVisibilityChanged
        {
            get; set;
        }

        public bool IsVisible
        {
            get { return Layer.Visible; }
            set
            {
                Layer.Visible = value;

                // Each switch to visible reads the file again, so changes to it appear the next
                // time the layer is shown.
                if (Layer.Visible)
                    LoadFromFile();
                else
                    Layer.Reset();

                // Listeners are notified only after the layer has been loaded or cleared.
                OnVisibilityChanged?.Invoke();

                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        void LoadFromFile()
        {
            // When no file exists at FilePath, nothing is added and mSIFile keeps its previous
            // value. Otherwise all points, lines and areas are added inside the suppressor scope.
            if (File.Exists(FilePath))
                using (Layer.ModifiedSuppressor())
                {
                    mSIFile = new MSIFile();

                    mSIFile.LoadFromFile(FilePath);

                    foreach (string key in mSIFile.Points.Keys)
                    {
                        var pt = mSIFile.Points[key];

                        // Each warning point becomes a one-element collection named by its key in
                        // the file. It is labelled with the point's name and keeps the source
                        // record as DataContext.
                        var pointCollection = new GlobeData.PointCollection(key, 1);

                        pointCollection.Points[0] = new GlobeData.TextPoint(
                            (float)pt.Position.Latitude,
                            (float)pt.Position.Longitude
                            );
                        pointCollection.Points[0].Text = pt.Name;
                        pointCollection.DataContext = pt;
                        Layer.AddPoints(pointCollection, PointPresenter);
                    }

                    foreach (string key in mSIFile.Lines.Keys)
                    {
                        var geopositions = mSIFile.Lines[key];
                        var lineBuilder = new LineBuilder();

                        foreach (GeogPosition pos in geopositions.Positions)
                            lineBuilder.AddPoint(pos.Latitude, pos.Longitude);

                        // Bounds are computed only after every position has been added, so they
                        // cover the whole line.
                        lineBuilder.ComputeBounds();

                        var line = new GlobeData.Line(lineBuilder);
                        line.DataContext = geopositions;

                        Layer.AddLine(line, LinePresenter);
                    }


                    foreach (string key in mSIFile.Areas.Keys)
                    {
                        var geopositions = mSIFile.Areas[key];
                        var lineBuilder = new LineBuilder();

                        foreach (GeogPosition pos in geopositions.Positions)
                            lineBuilder.AddPoint(pos.Latitude, pos.Longitude);

                        lineBuilder.ComputeBounds();

                        // An area is built exactly like a line, wrapped in a polygon, and drawn
                        // with the same line presenter.
                        var polygon = new GlobeData.Polygon(new GlobeData.Line(lineBuilder));
                        polygon.DataContext = geopositions;

                        Layer.AddPolygon(polygon, LinePresenter);
                    }
                }
        }

        public MSILayerPointPresenter PointPresenter
        {
            get { return pointPresenter; }
            set { pointPresenter = value; }
        }

        public MSIFile MSIFile
        {
            get { return mSIFile; }
        }

        public void ThemeChanged(string theme = null)
        {
            if (Layer.Visible)
                Layer.Reset();

            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }

            linePresenter = null;

            if (Layer.Visible)
                LoadFromFile();
        }

        public SKPaint Pen
        {
            get
            {
                if (pen == null)
                    pen = PenProvider("DASH-3", Drasavo.Data.S52.S52Brush.CHMGD);

                return pen;
            }
        }

        public GetENCPen PenProvider
        {
            get; set;
        }

        public SkiaGlobeObjectPresenter LinePresenter
        {
            get
            {
                // The presenter takes the paint current at creation. ThemeChanged nulls both the
                // paint and the presenter so they are recreated together.
                if (linePresenter == null)
                {
                    linePresenter = new SkiaGlobeObjectPresenter(null, Pen);
                }

                return linePresenter;
            }
        }
    }
}
