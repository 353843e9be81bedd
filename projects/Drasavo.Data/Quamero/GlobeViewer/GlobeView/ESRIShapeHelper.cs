/*
 * Converts shapefile shapes, whose points hold longitude in x and latitude in y, into the globe's
 * Line and Polygon types. Both conversion paths clamp latitude to the range -85 to 85 before
 * storing a point. Multi-part shapes become one polygon per part, each built through
 * CreatePolyLine and LineBuilder. Single-line conversion either uses the same helper or, when the
 * shape carries a non-zero bounding box, fills the points directly and copies that box.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.Data;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Numerics;

namespace Quamero.GlobeViewer.GlobeView 
{
    public class ESRIShapeHelper
    {
     
        public List<GlobeData.Polygon> GetPolygonPartsFromShape(Drasavo.IO.SHP.Shape shape)
        {
            //converting to internal types
            GlobeData.Line perimeter;
            List<GlobeData.Polygon> rings=new List<GlobeData.Polygon>();
            // An empty Parts collection yields an empty list, and parts are never merged, so each
            // ring is returned as its own polygon.
            for(int i = 0; i < shape.Parts.Count(); i++)
            {
                GPoint[] part = shape.Parts[i];
                //not decimation needed for no level of detais.
                 perimeter = CreatePolyLine(part);                
                rings.Add(new GlobeData.Polygon(perimeter));
            }
            return rings;
        }

        public GlobeData.Polygon GetPolygonFromShape(Drasavo.IO.SHP.Shape shape)
        {
          // Reads shape.Points rather than Parts, so the result is one ring built from that whole
          // array.
          return  new GlobeData.Polygon(GetPolyLineFromShape(shape));
        }

        public GlobeData.Line GetPolyLineFromShape(Drasavo.IO.SHP.Shape shape)
        {
            //converting to internal types
            GlobeData.Line line;

            // the constructor calculates the bound box so that we don't need to
            // check whether the minx and miny is valie or not
            if (shape.MinX == 0 && shape.MinY == 0 && shape.MaxX == 0 && shape.MaxY == 0)
            {
                //not decimation needed for no level of detais.
                line = CreatePolyLine(shape.Points);
            }
            else
            {
                
                // A shape with a non-zero bounding box skips LineBuilder: the points are written
                // straight into a line sized to the point count, and the box is copied below.
                line = new GlobeData.Line(shape.Points.Length);
                float lat;
                float lon;
                TextPoint tp;
                int j = 0;
                foreach (GPoint p in shape.Points)
                {
                    lat = (float)p.y;
                    lon = (float)p.x;
                    // For example, a y of 89.5 is stored as latitude 85 and a y of -90 as -85,
                    // while x passes through unchanged as longitude.
                    if (lat > 85)
                    {
                        lat = 85;
                    }
                    if (lat < -85)
                    {
                        lat = -85;
                    }

                    tp = new GlobeData.TextPoint(lat, lon);
                    line.Points[j] = tp;
                    j++;
                }

                // The bounds come from the shape's stored box without clamping, so TopLatitude can
                // exceed 85 even though no point can.
                line.Bounds.LeftLongitude = (float)shape.MinX;
                line.Bounds.BottomLatitude = (float)shape.MinY;
                line.Bounds.RightLongitude = (float)shape.MaxX;
                line.Bounds.TopLatitude = (float)shape.MaxY;
            }
            return line;
        }


        private GlobeData.Line CreatePolyLine(GPoint[] points)
        {
           GlobeData.Line line = new GlobeData.Line(points.Length);
            float latitude;
            float longitude;

            // LineBuilder receives the clamped points in their original order, and ToPolyline then
            // produces the line this method returns.
            LineBuilder builder = new LineBuilder();
            foreach (GPoint p in points)
            {
                latitude = (float)p.y;
                longitude = (float)p.x;
                if (latitude > 85)
                {
                    latitude = 85;
                }
                if (latitude < -85)
                {
                    latitude = -85;
                }
                builder.AddPoint(latitude, longitude);
            }
            GlobeData.Line ret = builder.ToPolyline();
            builder = null;
            return ret;
        }

    }
}
