/*
 * Writes a small shapefile index and holds it open with an exclusive lock, so loading it must
 * throw an IOException back to the caller. Once the lock is released, loading the same file reads
 * its entries.
 */
using System;
using System.IO;
using Drasavo.IO.SHP;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ShapeFileIndexTests
    {
        // --- An index that another program holds open for writing cannot be read: the caller hears of it
        [Fact]
        public void IndexThatCannotBeOpenedReachesTheCaller()
        {
            string shx = Path.Combine(Path.GetTempPath(), "shx" + Guid.NewGuid().ToString("N") + ".shx");
            // The 116 bytes are a 100-byte header left zeroed, then two 8-byte records, each a
            // big-endian offset and length.
            var entries = new byte[116];
            ShapeFileAbstract.WriteBigEndian32BitInt(entries, 100, 50);
            ShapeFileAbstract.WriteBigEndian32BitInt(entries, 104, 60);
            ShapeFileAbstract.WriteBigEndian32BitInt(entries, 108, 114);
            ShapeFileAbstract.WriteBigEndian32BitInt(entries, 112, 60);
            File.WriteAllBytes(shx, entries);

            // FileShare.None refuses every other open of the file while this stream lives.
            using (new FileStream(shx, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.ThrowsAny<IOException>(() => new ShapeFileIndex().LoadFromFile(shx));
            }

            var index = new ShapeFileIndex();
            index.LoadFromFile(shx);
            Assert.Equal(2, index.Count);
            // The second record's offset comes back as it was written at byte 108.
            Assert.Equal(114, index[1].offset);
            File.Delete(shx);
        }
    }
}
