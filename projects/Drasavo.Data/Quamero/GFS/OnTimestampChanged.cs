/*
 * Callback signature that takes a CurrentTimestamp and returns nothing.
 */
using Drasavo.Data;

namespace Quamero.GFS
{
    public delegate void OnTimestampChanged(CurrentTimestamp timestamp);
}
