/*
 * Converts one globe layer into a KML file by passing its images, lines and polygons to a
 * KMLWriter and then saving it. Each item becomes a point collection plus a style named after the
 * item with "Style" appended, and KMLWriter uses that same suffix to link placemarks to styles.
 * The calls run in a fixed order: create the document, add every item, write styles, images, paths
 * and polygons, then save.
 */
using Drasavo.Data;
using PointCollection = Quamero.GlobeViewer.GlobeView.KMLPointCollection;


namespace Quamero.GlobeViewer.GlobeView
{
    public class KMLLayerWriter
    {
        public KMLLayerWriter(GlobeData.Layer layer)
        {
            Layer=layer;
        }

      public GlobeData.Layer Layer { get; private set; }

      /// <summary>
      /// An empty fileName makes SaveDocument use the layer name as the path.
      /// </summary>
      public void Write(string fileName ="")
      {
            KMLWriter kmlWriter=new KMLWriter(Layer.Name);
            // This must come before any Add call, because it creates the dictionaries those calls
            // fill.
            kmlWriter.CreateDocument();
            int n = 0;
            foreach (GlobeData.Image image in Layer.Images)
            {
                // The kind prefix and running index keep keys distinct, so no item's points
                // replace another's. For example, the first image named Harbor becomes
                // image_0_Harbor, with style image_0_HarborStyle.
                string imageName = $"image_{n}_{image.Name}";
                PresenterStyle presenterStyle = new PresenterStyle();
                presenterStyle.Name = $"{imageName}Style";
                presenterStyle.Icon = image.ImageInfo.FileName;
                
                // An image is placed at its single text point, so its collection holds one point.
                PointCollection pts=GetPoint3DCollection(image.TextPoint);
                kmlWriter.AddImage(imageName, pts, presenterStyle);
                n++;
            }
            n = 0;
            foreach (GlobeData.Line line in Layer.Lines)
            {
                string lineName = $"line_{n}_{line.Name}";
                PresenterStyle presenterStyle = new PresenterStyle();
                presenterStyle.Name = $"{lineName}Style";
                presenterStyle.LineColor = line.Presenter.BrushInfo.ColourKey;
                    
                PointCollection pts=GetPoint3DCollection(line.Points);
                kmlWriter.AddLines(lineName, pts, presenterStyle);
                n++;
            }
            n = 0;
            foreach (GlobeData.Polygon polygon in Layer.Polygons)
            {
                string polyName = $"polygon_{n}_{polygon.Name}";
                PresenterStyle presenterStyle = new PresenterStyle();
                presenterStyle.Name = $"{polyName}Style";
                PointCollection pts=GetPoint3DCollection(polygon.Perimeter.Points);
                kmlWriter.AddPolygons(polyName, pts, presenterStyle);
                n++;
            }
            // Styles are written first so the Style elements come before the folders inside
            // Document.
            kmlWriter.WriteStyle();
            kmlWriter.WriteImages();
            kmlWriter.WritePaths();
            kmlWriter.WritePolygons();
            kmlWriter.SaveDocument(fileName);
      }

        private SkiaSharp.SKColor GetColor(SkiaSharp.SKPaint brush)
        {
            return brush.Color;
        }
        private PointCollection GetPoint3DCollection(GlobeData.TextPoint[] pts)
        {
            PointCollection pc = new PointCollection();
            foreach (GlobeData.TextPoint tp in pts)
            {
                // Longitude is passed first, then latitude.
                pc.Add(new Drasavo.Data.Point(tp.Longitude, tp.Latitude));
            }
            return pc;
        }
        private PointCollection GetPoint3DCollection(GlobeData.TextPoint tpt)
        {
            PointCollection pc = new PointCollection();
            pc.Add(new Drasavo.Data.Point(tpt.Longitude, tpt.Latitude));
            return pc;
        }

    }
}
