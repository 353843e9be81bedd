namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// One product permit as GetLatestPermitEntries reports it.
    /// </summary>
    public class PermitEntry
    {
        public string Name { get; set; } = string.Empty;

        public PermitEntryStatus Status { get; set; } = PermitEntryStatus.Unknown;
    }
}
