/*
 * Writes a polygon .shp and a one-field .dbf byte by byte into a temp folder, then checks that
 * ShapeFileReader reads back shape types, parts, bounds and attribute rows matched to shapes. Shp
 * lays out the 100-byte header and the records, and BigEndian lets a little-endian BinaryWriter
 * emit big-endian header fields. Dbf writes a dBASE header, one field descriptor and space-flagged
 * rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ShapeFileReaderTests
    {
        // --- A .shp of two polygons (the first with a hole) and its .dbf are read back, rows matched to shapes
        [Fact]
        public void ReadsPolygonsWithPartsAndAttributes()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shp" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string shp = Path.Combine(dir, "cells.shp");
            GPoint[] outer = { new GPoint(0, 0), new GPoint(0, 10), new GPoint(10, 10), new GPoint(10, 0), new GPoint(0, 0) };
            GPoint[] hole = { new GPoint(2, 2), new GPoint(4, 2), new GPoint(4, 4), new GPoint(2, 2) };
            GPoint[] other = { new GPoint(20, -5), new GPoint(20, 5), new GPoint(30, 5), new GPoint(20, -5) };
            // The first shape has two parts: a 5-point outer ring and a 4-point hole. The second
            // shape has one 4-point ring.
            File.WriteAllBytes(shp, Shp(new[] { new[] { outer, hole }, new[] { other } }));
            File.WriteAllBytes(Path.ChangeExtension(shp, "dbf"), Dbf("NAME", 8, "CellA", "CellB"));

            var reader = new ShapeFileReader(shp);

            Assert.Equal(2, reader.Shapes.Count);
            Shape first = reader.Shapes[0];
            Assert.Equal(ShapeType.Polygon, first.Type);
            Assert.Equal(2, first.NumParts);
            Assert.Equal(hole, first.Part(1));
            Assert.Equal(new GBounds(20, -5, 30, 5), reader.Shapes[1].Bounds);
            Assert.Equal("CellA", first.DbaseRecord.FieldValues[0].Trim());
            // Row 1 is the second shape's record. Trim is needed on FieldValues because Dbf pads
            // each value to the field width of 8.
            Assert.Equal("CellB", reader.GetDataByRowAndColName(1, "NAME"));
            Directory.Delete(dir, true);
        }

        // --- Writes polygon records: record header (big-endian), type, box, part starts, points
        private static byte[] Shp(GPoint[][][] shapes)
        {
            var body = new MemoryStream();
            var w = new BinaryWriter(body);
            int recNo = 1;
            foreach (GPoint[][] parts in shapes)
            {
                var pts = new List<GPoint>();
                var starts = new List<int>();
                foreach (GPoint[] p in parts) { starts.Add(pts.Count); pts.AddRange(p); }
                GBounds b = GBounds.Calcbounds(pts);
                // Record content bytes are type 4, box 32, part and point counts 8, then 4 per
                // part and 16 per point. For the first shape that is 4+32+8+8+144 = 196 bytes.
                int len = 4 + 32 + 8 + 4 * starts.Count + 16 * pts.Count;
                // The shapefile record header stores the content length in 16-bit words,
                // big-endian, so 196 bytes is written as 98.
                w.Write(BigEndian(recNo++)); w.Write(BigEndian(len / 2));
                w.Write((int)ShapeType.Polygon);
                w.Write(b.left); w.Write(b.bottom); w.Write(b.right); w.Write(b.top);
                w.Write(starts.Count); w.Write(pts.Count);
                starts.ForEach(w.Write);
                pts.ForEach(p => { w.Write(p.x); w.Write(p.y); });
            }
            var head = new byte[100];
            // 9994 is the shapefile file code; byte 28 holds version 1000 and byte 32 the shape
            // type, both little-endian.
            ShapeFileAbstract.WriteBigEndian32BitInt(head, 0, 9994);
            // File length in 16-bit words, including the header: (100 + 204 + 120) / 2 = 212,
            // where each record adds its 8-byte header.
            ShapeFileAbstract.WriteBigEndian32BitInt(head, 24, (int)(100 + body.Length) / 2);
            ShapeFileAbstract.Write32BitInt(head, 28, 1000);
            ShapeFileAbstract.Write32BitInt(head, 32, (int)ShapeType.Polygon);
            var all = new MemoryStream();
            all.Write(head); all.Write(body.ToArray());
            return all.ToArray();
        }

        private static int BigEndian(int v)
        {
            var buff = new byte[4];
            ShapeFileAbstract.WriteBigEndian32BitInt(buff, 0, v);
            // On a little-endian machine, reading the big-endian bytes back as an int makes
            // BinaryWriter write them out in big-endian order.
            return BitConverter.ToInt32(buff, 0);
        }

        // --- One character field: 32-byte header, one descriptor, terminator, rows flagged ' '
        private static byte[] Dbf(string field, int width, params string[] rows)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((byte)3); w.Write(new byte[3]);
            // The header length is 32 + one 32-byte descriptor + the 0x0D terminator = 65. Each
            // record is one deletion-flag byte plus the field width, so 9 for width 8.
            w.Write(rows.Length); w.Write((short)(32 + 32 + 1)); w.Write((short)(1 + width));
            w.Write(new byte[20]);
            var name = new byte[11];
            Encoding.ASCII.GetBytes(field).CopyTo(name, 0);
            w.Write(name); w.Write((byte)'C'); w.Write(0); w.Write((byte)width); w.Write(new byte[15]);
            w.Write((byte)0x0D);
            foreach (string r in rows) { w.Write((byte)' '); w.Write(Encoding.ASCII.GetBytes(r.PadRight(width))); }
            return ms.ToArray();
        }
    }
}
