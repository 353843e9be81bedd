/*
 * Extends the plan validator settings with route-check switches, data source addresses, a user
 * permit and the safety radii for warnings; most of these can be both read and set.
 */
namespace Drasavo.UI.Utils.HelperClasses
{
    public interface IQuameroPlanValitorSettings : IPlanValitorSettings
    {
        bool IsEcdisMode { get; }
        bool RouteValidationCheckNavarea { get; set; }
        bool RouteValidationCheckModu { get; set; }
        bool RouteValidationCheckPiracy { get; set; }
        string VesselDataUri { get; set; }
        string AVCSUri { get; set; }

        /// <summary>
        /// These three addresses are read-only through this interface, unlike the other URIs above.
        /// </summary>
        string NOAAENCUri { get; }
        string PrimarUri { get; }
        string PrimarECCUri { get; }
        string UserPermit { get; set; }

        int NavWarningLayerSafetyRadius { get; set; }
        int ModuWarningsSafetyRaduis { get; set; }

    }
}
