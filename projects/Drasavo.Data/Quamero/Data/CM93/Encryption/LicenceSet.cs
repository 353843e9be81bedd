/*
 * Parses a licence file in INI form. The first section's name becomes the system id. Its "CD-ROM
 * ID" entry supplies product and issue, and its "Expired" entry supplies the expiry. Every
 * remaining key/value pair is kept as a licence keyed by cell or area name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quamero.Data.CM93.OEMProcesses;
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Data;

namespace Quamero.Data.CM93.Encryption
{
    public class LicenceSet
    {
        public CM93SystemId SystemId { get; set; }
        public string Product { get; set; }
        public string Issue { get; set; }
        const string productKey = "CD-ROM ID";
        const string expiryKey = "Expired";

        /// <summary>
        /// Joins product and issue with dots, e.g. Product "P" and Issue "3" give "P.3.usr".
        /// </summary>
        public string StandardFileName()
        {
            return $"{Product}.{Issue}.usr";
        }

        public DateTime Expiry { get; set; }
        public Dictionary<string, string> Licences { get; private set; } = new Dictionary<string, string>();

        public static LicenceSet Read(Stream stream)
        {
            var file = IniFile.OpenRead(stream);

            var set = new LicenceSet{ SystemId = new CM93SystemId(file.Sections.First())};

            // A file with no sections throws from First when SystemId is set, before this check is
            // reached.
            var section = file.Section(file.Sections.First());
            
            if(section == null)
                throw new InvalidDataException("Unexpected licence-file format");

            // Splits at the first dot only, so "P.3.1" gives product "P" and issue "3.1"; a value
            // without a dot makes productData[1] throw IndexOutOfRangeException.
            var productData = section[productKey].Split(new[] { '.' }, 2);
            set.Product = productData[0];
            set.Issue = productData[1];
            var expiryData = section[expiryKey].Split('.');
            // The value is read as month, dot, year, and the date is set to the first day of that
            // month.
            var expiryDate = new DateTime(int.Parse(expiryData[1]), int.Parse(expiryData[0]), 1);
            // One month on, minus one second, is the last second of the given month, so leap years
            // and month lengths are handled by DateTime.
            set.Expiry = expiryDate.AddMonths(1).AddSeconds(-1);
            section.Remove(productKey);
            section.Remove(expiryKey);
            // With the two metadata keys removed, only licence entries remain, and the section
            // dictionary itself becomes Licences.
            set.Licences = section;

            return set;
        }
    }
}
