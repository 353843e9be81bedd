namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// What every item of a portrayal catalogue carries: its id, its name and, for items kept in
    /// their own file, the file name and the portrayal catalogue folder it is resolved against.
    /// </summary>
    public abstract class S100PortrayalItem
    {
        protected readonly string xmlPath;

        protected S100PortrayalItem(string xmlPath)
        {
            this.xmlPath = xmlPath;
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string FileName { get; set; }
    }
}
