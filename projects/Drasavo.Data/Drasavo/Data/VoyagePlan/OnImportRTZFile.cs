/*
 * Imports a named route file from a folder and returns a bool; the optional arguments default to
 * false and 0.
 */
namespace Drasavo.Data.VoyagePlan
{
    public delegate bool OnImportRTZFile(string routeFolder, string routeFileName, bool isAlternative = false, int wayPointID = 0);
}
