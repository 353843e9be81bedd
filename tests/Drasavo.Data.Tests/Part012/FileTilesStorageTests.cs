/*
 * Checks FileTilesStorage, which keeps tiles as files under a root folder, keyed by relative path,
 * and renders a tile through a callback only when it is missing.
 */
using Quamero.Core.TilesProviders;
using System.IO;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class FileTilesStorageTests
    {
        [Fact]
        public void GetOrPut_RendersAMissingTileOnce_ThenReadsItFromDisk()
        {
            var storage = new FileTilesStorage(Directory.CreateTempSubdirectory().FullName);
            int rendered = 0;
            void Render(Stream s)
            {
                rendered++;
                s.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, 0, 4);
            }

            Assert.False(storage.Exists("7/64/42.png"));
            // The first call finds no file, runs Render and returns its four bytes. The second
            // call finds the file and reads it back, so the counter stays at 1.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, storage.GetOrPut("7/64/42.png", Render));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, storage.GetOrPut("7/64/42.png", Render));
            Assert.Equal(1, rendered);
            Assert.True(storage.Exists("7/64/42.png"));
        }

        [Fact]
        public void Put_OverAnExistingTile_KeepsTheFirst_SkipsPostWrite_AndLeavesNoTempFile()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var storage = new FileTilesStorage(root);
            string written = null;
            storage.Put("1/0/0.png", s => s.WriteByte(1), p => written = p);
            Assert.Equal(Path.Combine(root, "1/0/0.png"), written);

            written = null;
            // The second Put finds the tile already there and returns the stored byte 1 instead of
            // writing 2. It never calls the post-write callback.
            Assert.Equal(new byte[] { 1 }, storage.Put("1/0/0.png", s => s.WriteByte(2), p => written = p));
            Assert.Null(written);
            Assert.Single(Directory.GetFiles(Path.Combine(root, "1", "0")));
        }
    }
}
