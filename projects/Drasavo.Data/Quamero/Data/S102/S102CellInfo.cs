using PureHDF;
using Quamero.Data.S100;
using System;
using System.IO;
using System.Text.Json;

namespace Quamero.Data.S102
{
    public class S102CellInfo : Quamero.Data.S100.S100CellInfo
    {
        /// <summary>
        /// Default constructor with parameters initialized to default values.
        /// </summary>
        /// <param name="fileName">Actual loaded filename.</param>
        public S102CellInfo(string fileName) : base(fileName)
        {

        }

        public S102CellInfo(Quamero.Data.S100.S100_DatasetDiscovery ds, string baseFileName) : base(ds, baseFileName)
        {

        }

        /// <summary>
        /// Base Path Where extracted files are located.
        /// </summary>
        public string BasePath
        {
            get
            {
                // The stem stops at the first dot, so "cell.v2.h5" gives "cell".
                string stem = Path.GetFileName(BaseFileName).Split('.')[0];
                // The folder sits beside the file's own folder, so "/data/raw/cell.h5" gives
                // "/data/cell".
                return Path.Combine(new DirectoryInfo(Path.GetDirectoryName(BaseFileName)).Parent.FullName, stem);
            }
        }

        /// <summary>
        /// Full file path to DisplaySettings File.
        /// </summary>
        public string DisplaySettingsFilePath
        {
            get
            {
                // Recomputed on every read, so it follows any change to BaseFileName.
                return Path.Combine(BasePath, "s102DisplaySettings.dat");
            }
        }
    }
}
