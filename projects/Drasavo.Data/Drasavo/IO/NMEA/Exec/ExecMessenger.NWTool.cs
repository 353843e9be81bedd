/*
 * Contract for a sync service: start up and shut down, react to a compiled ENC cell or a synced
 * file, transfer a voyage plan on request, and report through two events.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Microsoft.Win32;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Net.NetworkInformation;

namespace Drasavo.IO.NMEA.Exec
{
    public interface IQuameroSync
    {
        void ShutDown();
        void StartUp();
        void OnCompileENC(String cellName);
        void OnSyncFile(String filePath);

        event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Also a ProgressChangedEventHandler, so received data arrives through the
        /// ProgressPercentage and UserState of ProgressChangedEventArgs.
        /// </summary>
        event ProgressChangedEventHandler ReceivedData;

        void ManualTransferVoyagePlan();
    }
}
