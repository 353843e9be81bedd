namespace Quamero.Data.S100.S101
{
    /// <summary>
    /// A display plane, viewing group or viewing group layer that can be switched on or off.
    /// </summary>
    public class DisplayOptionEnabled
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
