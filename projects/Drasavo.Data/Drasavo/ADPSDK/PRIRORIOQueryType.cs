/*
 * Numbers five query types with explicit values from zero to four.
 */
namespace Drasavo.ADPSDK
{
    public enum PRIRORIOQueryType
    {
        DeploymentDetails = 0,

        ADLL = 1,

        ADRS2 = 2,

        ADRS6 = 3,

        ATT = 4
    }
}
