/*
 * Reads coverage records until the stream ends. Each record holds a 2-byte value, a one-byte
 * polygon count and that many polygons. A polygon is an outer boundary plus a counted list of
 * holes, and each boundary is a counted list of scaled integer coordinate pairs. Records are
 * stored in Shapes, keyed by the byte offset where each record starts. Decode and LoadFromFile
 * both return that same dictionary, which is never cleared, so repeated decodes merge by offset.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Quamero.Data.CM93.Decoders
{
    public class CoverageDecoder
    {
        /// <summary>
        /// Public field shared by Decode and LoadFromFile; callers get this same instance back.
        /// </summary>
        public Dictionary<long, Shape[]> Shapes = new Dictionary<long, Shape[]>();

        private const double multiplicationFactor = 10000000D;

        public Dictionary<long, Shape[]> Decode(Stream input)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            using (BinaryReader reader = new BinaryReader(input, Encoding.UTF8, true))
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    long recordStart = reader.BaseStream.Position;
                    // Read only to advance past it.
                    var measure = reader.ReadUInt16();
                    int ext_inte = (int)reader.ReadByte();

                    Shape[] poly = new Shape[ext_inte];
                    // Stored before it is filled; a read that throws part way leaves this array
                    // with null slots in the dictionary.
                    Shapes[recordStart] = poly;
                    for (int i = 0; i < ext_inte; i++)
                    {
                        Shape shape = ReadPolygon(reader);
                        poly[i] = shape;
                    }
                }
            }
            return Shapes;
        }

        public Dictionary<long, Shape[]> LoadFromFile(string filePath)
        {
            // A missing file is not an error here: Shapes is returned unchanged.
            if (File.Exists(filePath))
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    Decode(stream);
                }
            }
            return Shapes;
        }

        private Shape ReadPolygon(BinaryReader reader)
        {
            // Hole count only; each polygon has ringCount + 1 boundaries, with the outer one read
            // first.
            int ringCount = reader.ReadByte();

            var points = new List<GPoint[]>();

            var polygon = ReadBoundary(reader);
            points.Add(polygon);

            for (int i = 0; i < ringCount; i++)
            {
                var hole = ReadBoundary(reader);
                points.Add(hole);
            }

            return new Shape(ShapeType.Polygon, points.ToArray());
        }

        private GPoint[] ReadBoundary(BinaryReader reader)
        {
            int count = (int)reader.ReadUInt16();

            GPoint[] points = new GPoint[count];
            for (int i = 0; i < count; i++)
            {
                // X is read before Y, each widened to long and then divided, e.g. -1234567890
                // becomes -123.456789.
                var x = (long)reader.ReadInt32();
                var y = (long)reader.ReadInt32();
                double xv = x / multiplicationFactor;
                double yv = y / multiplicationFactor;
                var point = new GPoint(xv, yv);
                points[i] = point;
            }

            return points;
        }
    }
}
