/*
 * Reads a binary contour file into WeatherContour objects, expecting exactly the layout
 * ContourWriter.Save produces: an Int32 contour count, then for each contour a double value, an
 * Int32 position count and that many latitude and longitude double pairs.
 */
using System.Collections.Generic;

namespace Drasavo.GFS
{
    public class ContourReader
    {
        public List<WeatherContour> Read(string fileName)
        {
            var contours = new List<WeatherContour>();

            // OpenOrCreate turns a missing file into an empty one, and the first ReadInt32 on it
            // then throws EndOfStreamException.
            using (var file = System.IO.File.Open(fileName, System.IO.FileMode.OpenOrCreate))
            using (var sr = new System.IO.BinaryReader(file))
            {
                int contourCount = sr.ReadInt32();

                for (int i = 0; i < contourCount; i++)
                {
                    WeatherContour contour = null;
                    
                    contour = new WeatherContour(sr.ReadDouble());

                    int positionCount = sr.ReadInt32();

                    for (int pos = 0; pos < positionCount; pos++)
                    {
                        var lat = sr.ReadDouble();
                        var lon = sr.ReadDouble();

                        var p = new Data.Navigation.GeogPosition(lat, lon, true);

                        contour.Positions.Add(p);
                    }

                    contours.Add(contour);
                }
            }

            return contours;
        }

    }
}
