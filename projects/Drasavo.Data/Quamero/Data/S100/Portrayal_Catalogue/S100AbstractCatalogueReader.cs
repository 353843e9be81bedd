namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// Base of the portrayal catalogue readers: the folder the catalogue is read from.
    /// </summary>
    public abstract class S100AbstractCatalogueReader
    {
        protected string installationPath;

        protected S100AbstractCatalogueReader(string installationPath)
        {
            this.installationPath = installationPath;
        }

        public string InstallationPath { get { return installationPath; } }
    }
}
