/*
 * Checks that ZipController, given a work folder, names a file's zip after the file's base name
 * inside its ZippedDataPath folder.
 */
using System.IO;
using Drasavo.Data.Utils;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ZipControllerTests
    {
        [Fact]
        public void TargetZipNameLiesInsideZippedFolder()
        {
            var zc = new ZipController(Path.Combine(Path.GetTempPath(), "work"));
            Assert.Equal(Path.Combine(zc.ZippedDataPath, "a.zip"), zc.GetTargetZipName("a.txt"));
        }
    }
}
