using System.IO;
using Quamero.Data.S100;
using Quamero.Data.S101.Portrayal_Catalogue;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Loads the S-101 feature and portrayal catalogues from &lt;workingFolder&gt;/S100/S-101, the
    /// way S100CatalogueManager loads the other products' catalogues.
    /// </summary>
    public class S101CatalogueManager
    {
        private readonly string workingFolder;
        private readonly string installationPath;

        public S101CatalogueManager(string workingFolder)
        {
            this.workingFolder = workingFolder;
            installationPath = Path.Combine(workingFolder, "S100", "S-101");
            S101FeatureCatalouge = new S100FeatureCatalogue(installationPath);
            S101PortrayalCatalogue = new S101PortrayalCatalogue(installationPath);
        }

        public string WorkingFolder => workingFolder;

        /// <summary>
        /// The folder the Lua rules are required from.
        /// </summary>
        public string RulesFolder => Path.Combine(installationPath, "PortrayalCatalogue", "Rules");

        public S100FeatureCatalogue S101FeatureCatalouge { get; private set; }

        public S101PortrayalCatalogue S101PortrayalCatalogue { get; private set; }

        /// <summary>
        /// Reads both catalogues again, after a new catalogue was imported.
        /// </summary>
        public void ReInitialise()
        {
            S101FeatureCatalouge.Initialise();
            S101FeatureCatalouge.LoadFromFile();
            S101PortrayalCatalogue.Initialise();
        }
    }
}
