/*
 * Delegates let callers decide, per feature or per warning kind, whether a hazard indication is
 * shown.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    public delegate bool DisplayHazardIndication(Drasavo.Data.IHO.IFeature f);

    public enum HazardIndicationWarningType
    {
        ProhibitedAreas,
        NavigationHazards,
    }

    public delegate bool DisplayHazardIndicationWarning(HazardIndicationWarningType type);
}
