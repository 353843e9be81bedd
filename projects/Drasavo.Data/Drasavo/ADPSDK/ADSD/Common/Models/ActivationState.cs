namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    /// <summary>
    /// The viewer's activation as GetActivationState reports it.
    /// </summary>
    public class ActivationState
    {
        public ActivationStatus Status { get; set; } = ActivationStatus.Unknown;
    }
}
