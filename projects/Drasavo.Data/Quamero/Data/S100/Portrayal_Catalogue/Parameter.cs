namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// A context parameter of the portrayal catalogue (safety contour, two shades ...): its type
    /// name (Double, Integer, Boolean, String, Date) and its current value, which starts as the
    /// catalogue default.
    /// </summary>
    public class Parameter
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string DefaultValue { get; set; }
    }
}
