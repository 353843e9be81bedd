/*
 * Holds the decoded description of one chart area as plain settable properties, plus a list of
 * coverage polygons. Each polygon pairs a shape with a purpose bit mask, and each bit of that mask
 * is exposed as its own flag.
 */
using System.Collections.Generic;
using Drasavo.IO.SHP;

namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Describes one chart area with its codes, agency and coverage polygons.
    /// </summary>
    public class AreaDescription
    {
        public string Name { get; set; }

        public AreaType AreaType { get; set; }

        public uint Code { get; set; }

        public uint ParentCode { get; set; }

        public int Version { get; set; }

        public int Sequence { get; set; }

        public string Generation { get; set; }

        public string Region { get; set; }

        public uint AreaId { get; set; }

        public uint DataSetId { get; set; }

        public int ProducingAgency { get; set; }

        public int ExchangeSetId { get; set; }

        /// <summary>
        /// A read-only reference created empty, so callers fill it by adding polygons to it.
        /// </summary>
        public List<AreaPolygon> Polygons { get; } = new List<AreaPolygon>();
    }

    public class AreaPolygon
    {
        /// <summary>
        /// A bit mask in which each For property tests one bit, so a single polygon can serve
        /// several purposes at once.
        /// </summary>
        private readonly uint purpose;

        private readonly Shape shape;

        public AreaPolygon(uint purpose, Shape shape)
        {
            this.purpose = purpose;
            this.shape = shape;
        }

        /// <summary>
        /// For example, purpose 0x24 makes ForOverview and ForApproach true and every other flag
        /// false.
        /// </summary>
        public bool ForSmallScaleBackground => (purpose & 0x01) != 0;

        public bool ForLargeScaleBackground => (purpose & 0x02) != 0;

        public bool ForOverview => (purpose & 0x04) != 0;

        public bool ForGeneral => (purpose & 0x08) != 0;

        public bool ForCoastal => (purpose & 0x10) != 0;

        public bool ForApproach => (purpose & 0x20) != 0;

        public bool ForHarbour => (purpose & 0x40) != 0;

        public bool ForBerthing => (purpose & 0x80) != 0;

        public bool ForOverlay => (purpose & 0x100) != 0;

        public Shape Shape => shape;
    }
}
