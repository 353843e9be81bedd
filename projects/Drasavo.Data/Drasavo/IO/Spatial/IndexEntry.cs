using System.Text;

namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// One geometry of a spatial index: its id, bounds, geometry type and where its record lies
    /// (offset and size in 16-bit words, as a .shx file holds them).
    /// </summary>
    public struct IndexEntry
    {
        public ulong id;
        public GBounds bounds;
        public SpatialType geometryType;
        public int offset;
        public int size;

        public IndexEntry(ulong id, double xmin, double ymin, double xmax, double ymax, int offset, int size, int geometryType)
        {
            this.id = id;
            this.bounds = new GBounds(xmin, ymin, xmax, ymax);
            this.offset = offset;
            this.size = size;
            this.geometryType = (SpatialType)geometryType;
        }

        /// <summary>
        /// Packs up to eight ASCII characters (a cell name such as "GB50123A") into an id, the
        /// first character in the highest byte.
        /// </summary>
        public static ulong IDFromAscii(string ascii)
        {
            ulong result = 0;
            for (int i = 0; i < 8; i++)
            {
                result <<= 8;
                if (ascii != null && i < ascii.Length)
                {
                    result |= (byte)ascii[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The characters IDFromAscii packed into id.
        /// </summary>
        public string AsciiID
        {
            get
            {
                StringBuilder sb = new StringBuilder(8);
                for (int shift = 56; shift >= 0; shift -= 8)
                {
                    byte b = (byte)(id >> shift);
                    if (b != 0) sb.Append((char)b);
                }
                return sb.ToString();
            }
        }
    }
}
