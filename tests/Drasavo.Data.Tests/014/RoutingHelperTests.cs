using System;
using System.IO;
using System.Linq;
using System.Text;
using Quamero.Data.CM93;
using Xunit;
using static Drasavo.Data.Tests.Part014.UpdateDecoderTests;

namespace Drasavo.Data.Tests.Part014
{
    public class RoutingHelperTests
    {
        // --- test data: a cell with one line feature on one edge between two connected nodes

        static byte[] MakeLineCell()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((ushort)0);                                    // header length, set below
            w.Write((byte)3); w.Write((byte)0); w.Write(0u);       // version, sub-version, stamp
            w.Write(new byte[7]);                                  // all pointer sizes one byte
            w.Write((byte)0);                                      // codes, not a lookup table
            w.Write(new byte[13 * 4]);                             // byte counts and name bytes (no names)
            w.Write(new byte[] { 0, 2, 1, 0, 0, 1, 1 });           // two nodes, one edge, one base, one feature
            w.Write(0u); w.Write(0u);
            w.Write(new byte[] { 0, 1, 0, 0, 0, 0 });              // one line feature
            w.Write(new byte[11 * 4]);
            w.Write((byte)1); w.Write((byte)4); w.Write(Fixed("TEST0002", 12));
            w.Write((ushort)1); w.Write((ushort)0); w.Write(20240115); w.Write(20240110);
            w.Write(Fixed("03.1", 4)); w.Write((byte)1); w.Write(Fixed("2.0", 4)); w.Write((byte)1);
            w.Write((byte)0); w.Write((ushort)540); w.Write((ushort)540); w.Write(new byte[20]);
            w.Write((byte)1); w.Write((byte)1); w.Write((byte)1); w.Write((byte)0);
            w.Write((byte)0); w.Write((sbyte)0); w.Write((byte)1); w.Write(new byte[8]); w.Write(0);
            w.Write((ushort)0); w.Write((byte)0); w.Write((byte)0); w.Write((byte)0);
            w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); w.Write(0); w.Write(0); w.Write(0);
            w.Write((ushort)0); w.Write(new byte[8]); w.Write(new byte[8]);
            w.Write(Encoding.ASCII.GetBytes("Test cell\0"));
            var headerLength = (ushort)ms.Position;

            // geographic reference
            w.Write((ushort)0); w.Write((ushort)2); w.Write((ushort)2); w.Write(0); w.Write(0);
            w.Write((byte)3); w.Write((byte)3); w.Write(22000u); w.Write((byte)1); w.Write((byte)1); w.Write((byte)1);
            w.Write(10000000u); w.Write((ushort)10);
            w.Write(0); w.Write(0); w.Write(1u); w.Write(1u); w.Write(1u); w.Write(1u);
            w.Write(500000000); w.Write(0); w.Write(510000000); w.Write(10000000); w.Write((byte)1);
            w.Write((byte)0);

            w.Write((byte)16); w.Write(5000000); w.Write(1000000);               // connected node 0 (0.5°E 0.1°N)
            w.Write((byte)16); w.Write(6000000); w.Write(2000000);               // connected node 1 (0.6°E 0.2°N)
            w.Write((byte)0); w.Write((byte)0); w.Write((byte)1);                // edge from node 0 to node 1
            w.Write((ushort)74); w.Write((byte)0);                               // base feature LNDMRK, no attributes
            w.Write((byte)0); w.Write((byte)(2 << 1));                           // line feature
            w.Write((ushort)1); w.Write((byte)(1 << 3)); w.Write((byte)0);       // on edge 0, forward, not masked

            ms.Position = 0;
            w.Write(headerLength);
            return ms.ToArray();
        }

        [Fact]
        public void CellLinesBecomeLegsOfTheRoutingGraph()
        {
            var dir = Directory.CreateTempSubdirectory("drasavo014-").FullName;
            File.WriteAllBytes(Path.Combine(dir, "CM93_3.DCT"), CM93DecodeTests.MakeDictionary());
            var cell = Path.Combine(dir, "00300000.C00");
            File.WriteAllBytes(cell, MakeLineCell());

            var graph = new RoutingHelper().LoadRoutingCellGraph(cell);

            // The edge joins its two nodes: one leg between them.
            var from = Assert.Single(graph);
            var to = Assert.Single(from.Value).GeogPosition;
            var ends = new[] { from.Key, to }.Select(p => (Math.Round(p.Latitude, 6), Math.Round(p.Longitude, 6))).OrderBy(p => p);
            Assert.Equal(new[] { (0.1, 0.5), (0.2, 0.6) }, ends);
        }
    }
}
