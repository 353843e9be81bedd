namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A viewing group of the portrayal catalogue; drawing instructions name the groups they
    /// belong to.
    /// </summary>
    public class ViewingGroup
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
