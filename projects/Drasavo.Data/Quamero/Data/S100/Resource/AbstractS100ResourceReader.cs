namespace Quamero.Data.S100.Resource
{
    /// <summary>
    /// Base of the portrayal resource readers (colour profiles, line styles, area fills): the
    /// portrayal catalogue folder and the file name the catalogue gives for the item. Each reader
    /// adds its own sub-folder.
    /// </summary>
    public abstract class AbstractS100ResourceReader
    {
        protected string installationPath;
        protected string fileName;

        protected AbstractS100ResourceReader(string installationPath, string fileName)
        {
            this.installationPath = installationPath;
            this.fileName = fileName;
        }
    }
}
