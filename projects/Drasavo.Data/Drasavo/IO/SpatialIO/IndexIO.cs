/*
 * Moves a SpatialIndex to and from a little-endian binary form through BinaryReader and
 * BinaryWriter: magic and file type byte, the content fields and bounds, then an entry count and
 * fixed-size entries. Read and Write must keep the same field order, because nothing in the stream
 * names a field; adding one on a single side shifts every later value on the other.
 */
using System.IO;
using System.Text;

using Drasavo.IO.Spatial;
using Drasavo.IO.SpatialIO.JSX;

namespace Drasavo.IO.SpatialIO
{
    /// <summary>
    /// Reads and writes a spatial index file (.jsi): the header "JSX", the file type byte 'i',
    /// the content information, then the entries (id, bounds, geometry type, offset, size).
    /// </summary>
    public static class IndexIO
    {
        /// <summary>
        /// Write emits these bytes and Read uses their length for the check, so the magic is three
        /// bytes on both sides.
        /// </summary>
        static readonly byte[] cMagic = Encoding.ASCII.GetBytes("JSX");

        /// <summary>
        /// The file stream is disposed when Read returns or throws; the Stream overload leaves
        /// streams open.
        /// </summary>
        public static SpatialIndex Read(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return Read(stream);
            }
        }

        /// <summary>
        /// A file that is not an index file throws InvalidDataException.
        /// </summary>
        public static SpatialIndex Read(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                byte[] magic = reader.ReadBytes(cMagic.Length);
                // A stream under three bytes gives a shorter string, so the check fails before
                // ReadByte runs; three matching bytes followed by nothing make ReadByte throw
                // EndOfStreamException rather than InvalidDataException.
                if (Encoding.ASCII.GetString(magic) != "JSX" || reader.ReadByte() != (byte)FileType.Index)
                {
                    throw new InvalidDataException("Not a spatial index file");
                }
                var info = new ContentInfo()
                {
                    Version = reader.ReadUInt32(),
                    ContentSRID = reader.ReadUInt32(),
                    LayerLevel = reader.ReadInt32(),
                    MinimumScale = reader.ReadUInt32(),
                    MaximumScale = reader.ReadUInt32(),
                    GeometryCount = reader.ReadInt32(),
                    ContentBounds = ReadBounds(reader)
                };
                // The count is read apart from GeometryCount and not compared with it. After the
                // 64-byte header each entry takes 52 bytes (8 id, 32 bounds, three 4-byte ints),
                // so ten entries make 584 bytes.
                var entries = new IndexEntry[reader.ReadInt32()];
                for (int i = 0; i < entries.Length; i++)
                {
                    ulong id = reader.ReadUInt64();
                    var bounds = ReadBounds(reader);
                    // Arguments run left to right, so the three ReadInt32 calls fill offset, size
                    // and type, the order Write uses.
                    entries[i] = new IndexEntry(id, bounds.left, bounds.bottom, bounds.right, bounds.top,
                        reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                }
                return new SpatialIndex(info, entries);
            }
        }

        /// <summary>
        /// Writes the index and closes the stream.
        /// </summary>
        public static void Write(ISpatialIndex index, Stream stream)
        {
            using (var writer = new BinaryWriter(stream, Encoding.ASCII, false))
            {
                writer.Write(cMagic);
                writer.Write((byte)FileType.Index);
                var info = index.Info ?? new ContentInfo();
                writer.Write(info.Version);
                writer.Write(info.ContentSRID);
                writer.Write(info.LayerLevel);
                writer.Write(info.MinimumScale);
                writer.Write(info.MaximumScale);
                writer.Write(info.GeometryCount);
                WriteBounds(writer, info.ContentBounds);
                writer.Write(index.Entries.Length);
                foreach (var entry in index.Entries)
                {
                    writer.Write(entry.id);
                    WriteBounds(writer, entry.bounds);
                    writer.Write(entry.offset);
                    writer.Write(entry.size);
                    writer.Write((int)entry.geometryType);
                }
            }
        }

        static GBounds ReadBounds(BinaryReader reader)
        {
            double left = reader.ReadDouble();
            double bottom = reader.ReadDouble();
            double right = reader.ReadDouble();
            double top = reader.ReadDouble();
            return new GBounds(left, bottom, right, top);
        }

        static void WriteBounds(BinaryWriter writer, GBounds bounds)
        {
            writer.Write(bounds.left);
            writer.Write(bounds.bottom);
            writer.Write(bounds.right);
            writer.Write(bounds.top);
        }
    }
}
