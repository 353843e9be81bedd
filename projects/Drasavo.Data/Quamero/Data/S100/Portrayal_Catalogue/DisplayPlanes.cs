namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A display plane of the portrayal catalogue (over or under radar).
    /// </summary>
    public class DisplayPlanes
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
