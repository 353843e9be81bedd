/*
 * Names the product keys and catalogue file names shared across the S-100 code, and maps each
 * product to the database file that stores it.
 */
using System.IO;

namespace Quamero.Data.S100.Common
{
    public static class S100Paths
    {
        public const string S100Key = "S100";
        public const string S101Key = "S-101";
        public const string S102Key = "S-102";
        public const string S104Key = "S-104";
        public const string S111Key = "S-111";
        public const string S124Key = "S-124";
        public const string S128Key = "S-128";
        public const string S129Key = "S-129";
        public const string S421Key = "S-421";
        public const string UDCKey = "UDC";
        public const string UPDKey = "UPDC";
        public const string S57Key = "S57";
        public const string CM93Key = "CM93";

        public const string S101PortrayalCacheFolder = "PortrayalCache";

        public const string PortrayalCatalogue = "PortrayalCatalogue";
        public const string PortrayalCatalogueFileName = "portrayal_catalogue.xml";

        public const string FeatureCatalogueName = "FeatureCatalog.xml";

        /// <summary>
        /// S-124 and S-128 are not in this list; DbPath gives each of them its own database file.
        /// </summary>
        private static readonly string[] s100Keys = {
            S101Key,
            S102Key,
            S104Key,
            S111Key,
            S129Key,
            S421Key };

        public static string[] S100Products { get => s100Keys; }

        /// <summary>
        /// Returns true for anything other than CM93, S57 and PortrayalCatalogue, including UDC,
        /// UPDC and null.
        /// </summary>
        public static bool IsS100Product(string product) =>
            product != CM93Key && product != S57Key && product != PortrayalCatalogue;

        public static string DbPath(string workingFolder, string product = null)
        {
            var prod = product ?? S101Key;
            // Examples with folder W: null or S-102 give W/S100/S100.db, S-128 gives
            // W/S100/S-128/S128.db, and UDC and UPDC share W/UDC/UDC.db.
            return prod switch
            {
                CM93Key => Path.Combine(workingFolder, CM93Key, "CM93.db"),
                S124Key => Path.Combine(workingFolder, S100Key, S124Key, "S124.db"),
                S128Key => Path.Combine(workingFolder, S100Key, S128Key, "S128.db"),
                UDCKey or UPDKey => Path.Combine(workingFolder, UDCKey, "UDC.db"),
                _ => Path.Combine(workingFolder, S100Key, "S100.db"),
            };
        }
    }
}
