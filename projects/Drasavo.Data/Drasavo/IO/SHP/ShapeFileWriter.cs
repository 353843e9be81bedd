/*
 * Writes a shapefile main file: each shape is first encoded into its record bytes, and the overall
 * box is gathered from every shape's points. The header and records are then written in sequence.
 * The shapes enumerable is enumerated twice, once for the records and once for the bounds, so it
 * must yield the same shapes both times. The header mixes big-endian integers, written through
 * WriteBigEndian, with BinaryWriter's little-endian values, as the format lays them out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    /// <summary>
    /// Writes shapes as an ESRI shapefile main file (.shp) at the stream's position: the 100-byte
    /// header, then one record per shape. Points and the multi-part types (PolyLine, Polygon,
    /// MultiPoint) are written; ShapeFileReader reads them back.
    /// </summary>
    public class ShapeFileWriter
    {
        /// <summary>
        /// 9994 and 1000 are the fixed file code and version that a shapefile header carries.
        /// </summary>
        const int cFileCode = 9994;
        const int cVersion = 1000;

        /// <summary>
        /// Writes the shapes as the given type; the stream is left open.
        /// </summary>
        public ShapeFileWriter(Stream stream, IEnumerable<Shape> shapes, ShapeType type)
        {
            var records = shapes.Select(s => EncodeRecord(s, type)).ToList();
            var bounds = GBounds.Empty;
            foreach (var shape in shapes)
            {
                if (shape.Points.Length > 0)
                {
                    bounds.Extend(GBounds.Calcbounds(shape.Points));
                }
            }
            // If no shape has points, the header box is written as zeros instead of NaN.
            if (bounds.AreEmpty)
            {
                bounds = GBounds.Zeroed;
            }
            // The length counts 16-bit words, including the 100-byte header and each record's
            // 8-byte header. For example, one Point record of 20 bytes gives (100 + 28) / 2 = 64
            // words.
            int fileLengthWords = (100 + records.Sum(r => 8 + r.Length)) / 2;

            // The last argument leaves the caller's stream open when the writer is disposed.
            using (var writer = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                WriteBigEndian(writer, cFileCode);
                for (int i = 0; i < 5; i++)
                {
                    WriteBigEndian(writer, 0);
                }
                WriteBigEndian(writer, fileLengthWords);
                writer.Write(cVersion);
                writer.Write((int)type);
                writer.Write(bounds.left);
                writer.Write(bounds.bottom);
                writer.Write(bounds.right);
                writer.Write(bounds.top);
                // These are the Z and M ranges of the header, written as zeros.
                for (int i = 0; i < 4; i++)
                {
                    writer.Write(0d);
                }
                for (int i = 0; i < records.Count; i++)
                {
                    // Record numbers start at 1, and the content length is given in words.
                    WriteBigEndian(writer, i + 1);
                    WriteBigEndian(writer, records[i].Length / 2);
                    writer.Write(records[i]);
                }
            }
        }

        static byte[] EncodeRecord(Shape shape, ShapeType type)
        {
            using (var memory = new MemoryStream())
            using (var writer = new BinaryWriter(memory))
            {
                // Every record is tagged with the requested type, whatever the shape's own Type
                // is.
                writer.Write((int)type);
                if (type == ShapeType.Point)
                {
                    // A shape with no points still writes a default point, so each Point record
                    // stays 20 bytes.
                    var point = shape.Points.Length > 0 ? shape.Points[0] : new GPoint();
                    writer.Write(point.x);
                    writer.Write(point.y);
                    return memory.ToArray();
                }
                var parts = type == ShapeType.MultiPoint ? new[] { shape.Points } : shape.AllParts();
                var points = parts.SelectMany(p => p).ToArray();
                // The record box is taken from the points actually written, not from shape.Bounds.
                var bounds = points.Length > 0 ? GBounds.Calcbounds(points) : GBounds.Zeroed;
                writer.Write(bounds.left);
                writer.Write(bounds.bottom);
                writer.Write(bounds.right);
                writer.Write(bounds.top);
                if (type != ShapeType.MultiPoint)
                {
                    writer.Write(parts.Length);
                }
                writer.Write(points.Length);
                if (type != ShapeType.MultiPoint)
                {
                    // Part starts are rebuilt from the part lengths; for example, parts of 4 and 3
                    // points give starts 0 and 4.
                    int start = 0;
                    foreach (var part in parts)
                    {
                        writer.Write(start);
                        start += part.Length;
                    }
                }
                foreach (var point in points)
                {
                    writer.Write(point.x);
                    writer.Write(point.y);
                }
                return memory.ToArray();
            }
        }

        static void WriteBigEndian(BinaryWriter writer, int value)
        {
            // Shifting out the bytes most significant first produces big-endian output, whatever
            // order BinaryWriter uses.
            writer.Write((byte)(value >> 24));
            writer.Write((byte)(value >> 16));
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }
    }
}
