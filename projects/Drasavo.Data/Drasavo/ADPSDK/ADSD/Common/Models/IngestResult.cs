namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// Outcome of IngestFile or IngestDirectory.
    /// </summary>
    public class IngestResult
    {
        public bool Success { get; set; }

        public string Message { get; set; } = string.Empty;
    }
}
