/*
 * Turns KML placemarks into objects on one globe layer owned by this provider. LoadFromFile parses
 * a file with KmlFileReader, empties the layer and the folder dictionary, then hands each folder
 * to LoadFromFolder. LoadFromFolder converts each placemark: a Point geometry or a single
 * coordinate becomes a text point labelled with the placemark name, a Polygon becomes an area, and
 * anything else becomes a line. Every object keeps its placemark as DataContext. Two lazily
 * created presenters are shared by all the objects this provider adds.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.General;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// A globe layer drawn from KML placemarks: points as labelled text points, line strings as
    /// lines and polygons as areas. The layer is added to the globe when the provider is made;
    /// the folders read are kept in FoldersDictionary for look-ups.
    /// </summary>
    public class KMLLayerProvider
    {
        private SkiaGlobeTextPointPresenter pointPresenter;
        private SkiaGlobeObjectPresenter linePresenter;

        public KMLLayerProvider(GlobeData globeData)
        {
            GlobeData = globeData;

            // The layer is created even when globeData is null, so Layer is never null, but in
            // that case it is never added to any globe.
            Layer = new GlobeData.Layer(GetType().Name);
            GlobeData?.AddLayer(Layer);
        }

        public GlobeData GlobeData { get; private set; }

        public GlobeData.Layer Layer { get; private set; }

        public Dictionary<string, Folder> FoldersDictionary { get; private set; } = new Dictionary<string, Folder>();

        // ---------------------------------------------------------------------
        // Loading

        /// <summary>
        /// Replaces the layer's content with every folder of the file.
        /// </summary>
        public virtual void LoadFromFile(string fileName)
        {
            try
            {
                var kmlFileReader = new KmlFileReader(fileName);
                // Parsing comes before Reset and Clear, so a file that fails to parse leaves the
                // previous content in place.
                kmlFileReader.ParseFile();

                Layer.Reset();
                FoldersDictionary.Clear();

                foreach (Folder folder in kmlFileReader.FoldersDictionary.Values)
                {
                    LoadFromFolder(folder);
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to ExceptionHandler and not rethrown, so a failed load returns
                // normally and the caller gets no exception.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Adds the placemarks of one folder to the layer and keeps the folder under its name.
        /// </summary>
        public void LoadFromFolder(Folder folder)
        {
            // A folder whose name is already present replaces the dictionary entry, but its
            // placemarks are still added to the layer, so repeated calls without a reset add
            // duplicate objects.
            FoldersDictionary[folder.Name] = folder;

            using (Layer.ModifiedSuppressor())
            {
                foreach (PlaceMark placeMark in folder.PlaceMarkDictionary.Values)
                {
                    if (placeMark.Points == null || placeMark.Points.Count == 0)
                    {
                        continue;
                    }

                    // A LineString or Polygon with only one coordinate is also drawn as a labelled
                    // point.
                    if (placeMark.GeometryType == "Point" || placeMark.Points.Count == 1)
                    {
                        var pointCollection = new GlobeData.PointCollection(placeMark.Name, 1);
                        // Placemark points hold X as longitude and Y as latitude, so latitude is
                        // passed first here.
                        pointCollection.Points[0] = new GlobeData.TextPoint(placeMark.Points[0].Y, placeMark.Points[0].X);
                        pointCollection.Points[0].Text = placeMark.Name;
                        pointCollection.DataContext = placeMark;
                        Layer.AddPoints(pointCollection, PointPresenter);
                        continue;
                    }

                    var lineBuilder = new LineBuilder();
                    foreach (Drasavo.Data.Point point in placeMark.Points)
                    {
                        lineBuilder.AddPoint(point.Y, point.X);
                    }
                    // Bounds are computed once every point has been added, before the line is
                    // built from the builder.
                    lineBuilder.ComputeBounds();

                    var line = new GlobeData.Line(lineBuilder);
                    line.DataContext = placeMark;

                    if (placeMark.GeometryType == "Polygon")
                    {
                        var polygon = new GlobeData.Polygon(line);
                        polygon.DataContext = placeMark;
                        // Areas use the same stroke presenter as lines.
                        Layer.AddPolygon(polygon, LinePresenter);
                    }
                    else
                    {
                        Layer.AddLine(line, LinePresenter);
                    }
                }
            }
        }

        // ---------------------------------------------------------------------
        // Presenters

        private SkiaGlobeTextPointPresenter PointPresenter
        {
            get
            {
                if (pointPresenter == null)
                {
                    // Created on first use and then reused by every point collection this provider
                    // adds.
                    pointPresenter = new SkiaGlobeTextPointPresenter(SKColors.Magenta, 12, 0, 0);
                }

                return pointPresenter;
            }
        }

        private SkiaGlobeObjectPresenter LinePresenter
        {
            get
            {
                if (linePresenter == null)
                {
                    linePresenter = new SkiaGlobeObjectPresenter(null, new SKPaint() { Color = SKColors.Magenta, IsStroke = true, StrokeWidth = 2 });
                }

                return linePresenter;
            }
        }
    }
}
