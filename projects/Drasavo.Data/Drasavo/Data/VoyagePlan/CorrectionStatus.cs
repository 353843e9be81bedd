namespace Drasavo.Data.VoyagePlan
{
    /// <summary>
    /// Whether a checklist product is corrected up to date (the product checklist report).
    /// </summary>
    public enum CorrectionStatus
    {
        Unknown,
        Corrected
    }
}
