/*
 * Lists the five statuses a permit entry can carry, from Licensed to Unknown.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models
{
    public enum PermitEntryStatus
    {
        Licensed,
        Unlicensed,
        CloseToBecomingUnlicensed,
        JustBecameUnlicensed,
        Unknown
    }
}
