/*
 * Exposes one mutable list per record kind: alarms, NMEA sentences, track points and other events.
 */
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface IEventHistory
    {
        List<IAlarmHistory> AlarmHistory { get; }
        List<INMEAHistory> NMEAHistory { get; }
        List<ITrackHistory> TrackHistory { get; }
        List<IOtherEventHistory> OtherEventHistory { get; }
    }
}
