/*
 * Holds one logged alarm record for IAlarmHistory, with priority, status, device, message and the
 * times it was raised and logged.
 */
using Drasavo.IO.NMEA.AlarmHandling;
using System;
using Drasavo.Data.ValueConverters;

namespace Drasavo.IO.NMEA.DataModel
{
    public class AlarmHistory : IAlarmHistory
    {
        #region IAlarmHistory Members

        public int Priority { get; set; } 
        public int Status { get; set; } 
        public string StatusText
        {
            get
            {
                // Parses the numeric Status through its string form into AlertStatus, then maps
                // that value to its display name.
                AlertStatus alertStatus = (AlertStatus)Enum.Parse(typeof(AlertStatus), Status.ToString());
                return ValueConverter.EnumToDisplayNameConverter(alertStatus, typeof(AlertStatus));
            }
        } 
        public int Sync_ID { get; set; } 
        public string Device_ID { get; set; } 
        public string Message { get; set; } 
        public DateTime RaisedTime { get; set; } 
        public DateTime LogTime { get; set; } 

        #endregion
    }
}
