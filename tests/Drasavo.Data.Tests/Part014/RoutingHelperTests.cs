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
            var headerLength = CM93DecodeTests.WriteCellStart(w, new byte[] { 0, 2, 1, 0, 0, 1, 1 }, new byte[] { 0, 1, 0, 0, 0, 0 }, "TEST0002");   // two nodes, one edge, one base, one line feature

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
