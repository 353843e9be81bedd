/*
 * Plain enums for sync kinds and states, retransmission progress and simulated responses, each
 * numbered from 0 in declaration order.
 */
using Drasavo.Data.Utils;

namespace Drasavo.IO.NMEA.Exec
{
    public enum SyncType
    {
        VoyagePlan,
        CatalogFile,
        ProductsFile,
        SerialENC,
        Jeix,
        Jenc,
        Permits,
        General,
        Image,
        XMLConfig
    }

    public enum SyncStatus
    {
        Copied,
        Imported
    }

    public enum ReTransmitStatus
    {
        Intialising,
        SendingData,
        WaitForAck,
        Complete
    }

    /// <summary>
    /// None is last, so an unset field holds PendingMessage, not None.
    /// </summary>
    public enum SimulateRRTResponse
    {
        PendingMessage,
        NoPendingMessage,
        SimulateError,
        SimulateReject,
        SimulateSend,
        None
    }
}
