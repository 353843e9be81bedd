/*
 * Writes contours in the binary layout ContourReader.Read expects: the contour count, then for
 * each contour its value, its position count and each position's latitude and longitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.GFS
{
    public class ContourWriter
    {
        public void Save(List<WeatherContour> contours, string fileName)
        {
            using (System.IO.BinaryWriter bin = new System.IO.BinaryWriter(System.IO.File.Open(fileName, System.IO.FileMode.OpenOrCreate)))
            {
                // The reader has no markers and takes every field back purely by position, so this
                // write order must match its read order.
                bin.Write(contours.Count);

                foreach (var contour in contours)
                {
                    bin.Write(contour.Value);
                    bin.Write(contour.Positions.Count);

                    foreach (var p in contour.Positions)
                    {
                        bin.Write(p.Latitude);
                        bin.Write(p.Longitude);
                    }
                }
            }
        }
    }
}
