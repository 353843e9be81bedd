/*
 * Callback that supplies an ILogbookItem on request, taking no arguments.
 */
namespace Drasavo.Data.VoyagePlan
{
    public delegate ILogbookItem OnGetLogbookItem();
}
