/*
 * Describes one S-100 cell for the ICellInfo interface, built from a base file path, a discovery
 * object, or both. Paths are tidied on construction, so equality, which compares only the base
 * file name, treats slash variants alike. Name falls back to the file name in the path when no
 * discovery object is given, while the edition, update and path properties read straight from that
 * object.
 */
using Drasavo.Data.ENC;
using System;
using System.IO;

namespace Quamero.Data.S100
{
    public class S100CellInfo : ICellInfo
    {
        public string BaseFileName;
        private S100_DatasetDiscovery s100_DatasetDiscovery;

        public S100CellInfo(string baseFileName)
        {
            BaseFileName = TidyPath(baseFileName);
        }

        public S100CellInfo(S100_DatasetDiscovery s100_DatasetDiscovery, string baseFileName = "")
        {
            this.s100_DatasetDiscovery = s100_DatasetDiscovery;
            this.BaseFileName = TidyPath(baseFileName);
        }

        public S100_DatasetDiscovery S100_DatasetDiscovery => s100_DatasetDiscovery;

        /// <summary>
        /// Turns both slash kinds into the platform separator and collapses doubled separators,
        /// keeping a leading pair; on Unix `\\srv\a//b` becomes `//srv/a/b`.
        /// </summary>
        private static string TidyPath(string path)
        {
            // Null, empty or blank paths are returned unchanged.
            if (string.IsNullOrWhiteSpace(path))
                return path;
            path = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            string doubled = $"{Path.DirectorySeparatorChar}{Path.DirectorySeparatorChar}";
            if (path.StartsWith(doubled))
                return doubled + path.Substring(2).Replace(doubled, Path.DirectorySeparatorChar.ToString());
            return path.Replace(doubled, Path.DirectorySeparatorChar.ToString());
        }

        public string Name => S100_DatasetDiscovery != null ? S100_DatasetDiscovery.CellName : new FileInfo(BaseFileName).Name;

        public string LatestUpdateNumber => S100_DatasetDiscovery.UpdateNumber.ToString();
        public string BaseFilePath => S100_DatasetDiscovery.FileName;

        public string Edition => S100_DatasetDiscovery.EditionNumber.ToString();

        /// <summary>
        /// Two cells match when their tidied base file names are equal by case-sensitive string
        /// comparison; the discovery object is not compared.
        /// </summary>
        public bool Equals(S100CellInfo ci)
        {
            if (ci == null)
                return false;
            if (object.ReferenceEquals(this, ci))
                return true;
            if (this == null)
                return false;
            return this.BaseFileName == ci.BaseFileName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as S100CellInfo);
        }
    }
}
