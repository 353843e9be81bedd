namespace Quamero.Data.S100.S101
{
    /// <summary>
    /// A chosen display option (colour palette, display mode) by its id.
    /// </summary>
    public class DisplayOptionSelected
    {
        public string Id { get; set; }
    }
}
