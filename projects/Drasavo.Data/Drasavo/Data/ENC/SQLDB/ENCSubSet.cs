/*
 * Keeps in-memory lookups of ENCs, their permits and their S-57 cells, filled by LoadSubset, and
 * answers permit, entity and latest-file queries as well as spatial searches. Spatial searches
 * consider only ENCs whose usage band lies between MinUsage and MaxUsage inclusive, which is 1 to
 * 6 unless changed. Each reload clears all three maps first.
 */
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.IO;

namespace Drasavo.Data.ENC.SQLDB
{
    public class ENCSubset : IENCPermitFinder, IENCFileFinder
    {
        /// <summary>
        /// Keyed by permit cell name; a later permit for the same cell replaces the earlier one.
        /// </summary>
        Dictionary<string, Drasavo.Data.ENC.ENCPermit> permits = new Dictionary<string, Drasavo.Data.ENC.ENCPermit>();
        /// <summary>
        /// Keyed by ID. Only ENCs that have a usage band are kept, so the band filters never meet a
        /// null band.
        /// </summary>
        Dictionary<long, IS57ENC> encs = new Dictionary<long, IS57ENC>();
        /// <summary>
        /// Keyed by the ID of each cell's ENC, holding one cell per ENC, the last one loaded.
        /// </summary>
        Dictionary<long, S57Cell> cells = new Dictionary<long, S57Cell>();

        public int MinUsage { get; set; }
        public int MaxUsage { get; set; }

        public ENCSubset()
        {
            MinUsage = 1;
            MaxUsage = 6;
        }
        public ENCSubset(IEnumerable<IS57ENC> encs, IEnumerable<Drasavo.Data.ENC.ENCPermit> permits, IEnumerable<S57Cell> cells)
        {
            MinUsage = 1;
            MaxUsage = 6;
            LoadSubset(encs, permits, cells);
        }

        public void LoadSubset(IEnumerable<IS57ENC> encs, IEnumerable<Drasavo.Data.ENC.ENCPermit> permits, IEnumerable<S57Cell> cells)
        {
            this.encs.Clear();
            foreach (var enc in encs)
                if (enc.UsageBand.HasValue)
                    this.encs[enc.ID] = enc;
            this.permits.Clear();
            foreach (var permit in permits)
                this.permits[permit.Cell] = permit;
            this.cells.Clear();
            foreach (var cell in cells)
                this.cells[cell.ENC.ID] = cell;
        }

        #region IENCPermitFinder Members

        /// <summary>
        /// Throws KeyNotFoundException when no permit was loaded for the cell.
        /// </summary>
        public Drasavo.Data.ENC.ENCPermit FindPermit(string cellName)
        {
            return permits[cellName];
        }

        public ICollection<Drasavo.Data.ENC.ENCPermit> ENC
        {
            get
            {
                return permits.Values;
            }
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public IS57ENC LookUpENCEntity(long cellID)
        {
       

            IS57ENC enc = null;
            encs.TryGetValue(cellID, out enc);
            return enc;
        }

        #endregion

        #region IENCFileFinder Members

        /// <summary>
        /// Throws KeyNotFoundException when no cell was loaded for the ID.
        /// </summary>
        public S57Cell FindLatest(long id)
        {
            return cells[id];
        }

        #endregion

        /// <summary>
        /// IDs come back in the map's enumeration order, not sorted.
        /// </summary>
        public List<long> FindByBounds(GBounds bounds)
        {
            List<long> ids = new List<long>();
            foreach (var x in encs)
            {
                IS57ENC enc = x.Value;
                if (enc.UsageBand >= MinUsage && enc.UsageBand <= MaxUsage && enc.Bounds.Intersects(bounds))
                    ids.Add(enc.ID);
            }
            return ids;
        }

        /// <summary>
        /// The cells in the usage range whose bounds one of the line's legs crosses, the preferred
        /// product type first.
        /// </summary>
        public List<long> IntersectsLine(IEnumerable<GPoint> points, int preferred)
        {
            var line = new List<GPoint>(points);
            var found = new List<IS57ENC>();
            foreach (var enc in encs.Values)
            {
                if (enc.UsageBand < MinUsage || enc.UsageBand > MaxUsage)
                    continue;
                // Each consecutive pair of points is one leg, so fewer than two points gives no
                // legs and no cells. The break stops an ENC from being added once for every leg
                // that crosses it.
                for (int i = 0; i + 1 < line.Count; i++)
                {
                    if (enc.Bounds.Intersects(line[i], line[i + 1]))
                    {
                        found.Add(enc);
                        break;
                    }
                }
            }
            // Sorts true before false: when a is preferred and b is not, false.CompareTo(true) is
            // -1, so a comes first. List.Sort is unstable, so order within each group is not kept.
            found.Sort((a, b) => IsProduct(b, preferred).CompareTo(IsProduct(a, preferred)));
            return found.ConvertAll(e => e.ID);
        }

        /// <summary>
        /// An ENC with no product never counts as preferred.
        /// </summary>
        static bool IsProduct(IS57ENC enc, int productType)
        {
            return enc.Product != null && enc.Product.ID == productType;
        }
    }
}
