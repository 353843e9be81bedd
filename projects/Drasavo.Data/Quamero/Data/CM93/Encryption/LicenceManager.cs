/*
 * Keeps licence sets and area sets per product in concurrent dictionaries and resolves the licence
 * string for a cell. Adding a set replaces any earlier set for the same product and then fires the
 * matching callback if one is assigned. LicenceString tries the cell's own licence first and only
 * then an area licence.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Quamero.Data.CM93.Data;

namespace Quamero.Data.CM93.Encryption
{
    public class LicenceManager
    {
        readonly ConcurrentDictionary<string, LicenceSet> licenceSets = new ConcurrentDictionary<string, LicenceSet>();
        readonly ConcurrentDictionary<string, AreaSet> areaSets = new ConcurrentDictionary<string, AreaSet>();
        public Action<LicenceSet> LicencesAdded { get; set; }
        public Action<string, AreaSet> AreasAdded { get; set; }

        public void AddLicenceSet(LicenceSet licenses)
        {
            licenceSets[licenses.Product] = licenses;
            LicencesAdded?.Invoke(licenses);
        }

        public void AddAreaSet(string product, AreaSet areas)
        {
            areaSets[product] = areas;
            AreasAdded?.Invoke(product, areas);
        }
        
        /// <summary>
        /// Returns (licence, null) for a direct cell match and (licence, area) when an area licence
        /// is used instead. Both values are null when the cell name is null or no licence is found.
        /// A null product throws ArgumentNullException from ConcurrentDictionary.TryGetValue.
        /// </summary>
        public (string licence, AreaDescription fallbackArea) LicenceString(string product, string cellName)
        {
            if (cellName == null)
                return (null, null);

            if (!licenceSets.TryGetValue(product, out var licenceSet))
                return (null, null);

            if(licenceSet.Licences.TryGetValue(cellName, out var licenceString))
                return (licenceString, null);

            if (!areaSets.TryGetValue(product, out var areaSet))
                return (null, null);

            var searchArea = $"Zone 0"; // For current Zone only
            // Contains is a substring match, so the first area whose name includes "Zone 0" is
            // taken, and a name such as "Zone 01" also matches. Only that first match is tried; if
            // it has no licence entry, the result is (null, null) even if a later area has one.
            var fallbackArea = areaSet.Areas.FirstOrDefault(a => a.Name.Contains(searchArea));
            if (fallbackArea == null || !licenceSet.Licences.TryGetValue(fallbackArea.Name, out licenceString))
                return (null, null);

            return (licenceString, fallbackArea);
        }
    }
}
