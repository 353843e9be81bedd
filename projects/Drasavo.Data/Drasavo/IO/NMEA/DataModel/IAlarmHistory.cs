/*
 * One stored alarm row; Priority and Status are plain ints, not the alert enums.
 */
using System;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface IAlarmHistory
    {
        string Device_ID { get; set; }
        DateTime LogTime { get; set; }
        string Message { get; set; }
        int Priority { get; set; }
        DateTime RaisedTime { get; set; }
        int Status { get; set; }
        int Sync_ID { get; set; }
    }
}
