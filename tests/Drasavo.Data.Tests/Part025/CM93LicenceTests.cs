/*
 * Builds a temporary CM93 folder with one licence file and one exchange set whose area file names
 * a single zone, then checks how CM93Licences and LicenceSet read them. A cell listed in the
 * licence gets its own string and no area, a cell not listed falls back to its zone's licence
 * along with that area's description, and an unknown set gets neither. Each test gets a fresh
 * folder from the constructor, and Dispose deletes it.
 */
using System;
using System.IO;
using System.Text;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Encryption;
using Quamero.SkiaUI.CM93CellProvider;
using Xunit;

namespace Drasavo.Data.Tests.Part025
{
    public class CM93LicenceTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "cm93lic-" + Guid.NewGuid().ToString("N"));

        public CM93LicenceTests()
        {
            // A licence for another machine's system id: nothing here can pass the importer's gate.
            Directory.CreateDirectory(Path.Combine(root, CM93Paths.LicencesDir));
            // Expired=3.2024 becomes LicenceSet.Expiry and is not kept as a licence entry, while
            // CELLA and Zone 0 North become the cell and zone licences.
            File.WriteAllText(Path.Combine(root, CM93Paths.LicencesDir, "CM93TEST.12.usr"),
                "[OTHER-SYSTEM quamero0000 0001]\nCD-ROM ID=CM93TEST.12.3\nExpired=3.2024\nCELLA=LICA\nZone 0 North=LICZ\n");

            var setDir = Path.Combine(root, CM93Paths.ExchangeSetsDir, "CM93TEST");
            Directory.CreateDirectory(setDir);
            // The area file is written to the path ExchangeSet reports, so its zone name matches
            // the Zone 0 North licence key.
            File.WriteAllBytes(new ExchangeSet(setDir).AreaPath, MakeAreas("Zone 0 North"));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Writes a minimal area file: a zero, area type Z, area id 7, the name with a one-byte
        /// length prefix, then one polygon record with a count of 3 and six ints. The 7 is what the
        /// fallback test reads back as AreaId.
        /// </summary>
        internal static byte[] MakeAreas(string name)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            var text = Encoding.ASCII.GetBytes(name);
            w.Write(0u); w.Write((byte)AreaType.Z); w.Write(7u);
            w.Write((byte)text.Length); w.Write(text);
            w.Write((ushort)1);                                      // one polygon
            w.Write((ushort)0x08); w.Write((ushort)3);
            w.Write(0); w.Write(0); w.Write(10000000); w.Write(0); w.Write(0); w.Write(10000000);
            return ms.ToArray();
        }

        [Fact]
        public void LicenceFileGivesCellLicenceAndZoneFallback()
        {
            var manager = CM93Licences.FindLicences(root);

            // CELLA has its own entry, so no area comes back with it.
            Assert.Equal(("LICA", (AreaDescription)null), manager.LicenceString("CM93TEST", "CELLA"));
            (var licence, var area) = manager.LicenceString("CM93TEST", "CELLB");
            Assert.Equal("LICZ", licence);
            Assert.Equal(7u, area.AreaId);
            Assert.Equal((null, null), manager.LicenceString("OTHER", "CELLA"));
        }

        [Fact]
        public void LicenceExpiresAtTheEndOfItsMonth()
        {
            LicenceSet set;
            using (var stream = File.OpenRead(Path.Combine(root, CM93Paths.LicencesDir, "CM93TEST.12.usr")))
            {
                set = LicenceSet.Read(stream);
            }

            Assert.Equal("OTHER-SYSTEM quamero0000 0001", set.SystemId.Id);
            // The standard name is the CD-ROM ID with .usr appended, not the name the file was
            // read from.
            Assert.Equal("CM93TEST.12.3.usr", set.StandardFileName());
            // A month.year expiry becomes the last second of that month.
            Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59), set.Expiry);
            Assert.False(set.Licences.ContainsKey("Expired"));
        }
    }
}
