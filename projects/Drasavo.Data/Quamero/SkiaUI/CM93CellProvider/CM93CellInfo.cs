/*
 * Wraps a CM93 discovery record as S100 cell info, exposing its name, usage band, blob range and
 * summary file path. It is built either from a database record or from a standalone cell path.
 */
using Drasavo.Data.ENC;
using Quamero.Data.S100;
using System.IO;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93CellInfo : S100CellInfo
    {
        private readonly CM93DatasetDiscovery cm93Discovery;

        private const string SummaryDir = "SUMMARIES";

        private readonly string singleCellPath;

        public CM93CellInfo(CM93DatasetDiscovery datasetDiscovery)
            : base(datasetDiscovery, S100_DatabaseManager.TheDataBase.GetBaseFilePath(datasetDiscovery))
        {
            cm93Discovery = datasetDiscovery;
        }

        /// <summary>
        /// Standalone form: the discovery starts blank, and the given path replaces the database
        /// base-file path, including in SummaryPath.
        /// </summary>
        public CM93CellInfo(string singleCellPath)
            : base(new CM93DatasetDiscovery(), singleCellPath)
        {
            cm93Discovery = (CM93DatasetDiscovery)S100_DatasetDiscovery;
            this.singleCellPath = singleCellPath;
        }

        public CM93DatasetDiscovery Discovery => cm93Discovery;

        public UsageBand UsageBand => (UsageBand)cm93Discovery.IntendedUsage;

        public string CellName => cm93Discovery.CellName;

        public uint BlobOffset => cm93Discovery.BlobSectionOffset;

        public uint BlobLength => cm93Discovery.BlobSectionLength;

        /// <summary>
        /// Summaries sit in a SUMMARIES folder beside the base file; for example, /charts/a/ABC.C00
        /// with CellName ABC gives /charts/a/SUMMARIES/ABC.jeix.
        /// </summary>
        public string SummaryPath => Path.Combine(Path.GetDirectoryName(singleCellPath ?? S100_DatabaseManager.TheDataBase.GetBaseFilePath(cm93Discovery)), SummaryDir, cm93Discovery.CellName + ".jeix");

        public object CellData { get; set; }
    }
}
