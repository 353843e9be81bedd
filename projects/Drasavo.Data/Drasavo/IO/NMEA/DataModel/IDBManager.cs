/*
 * Extends the in-memory history lists with methods that add records, query alarms and one ship's
 * track over a number of past days, clear a cache and archive. Also exposes NavTex lists and
 * counts.
 */
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Collections.Generic;

namespace Drasavo.IO.NMEA.DataModel
{
    public interface IDBManager : IEventHistory
    {
        void AddToAlarmHistories(IAlarmHistory alm);
        void AddToNMEAHistories(INMEAHistory item);
        void AddToTrackHistories(ITrackHistory item);
        void AddToOtherEventHistory(IOtherEventHistory item);

        /// <summary>
        /// Unlike the Add methods, the update returns an int.
        /// </summary>
        int UpdateOtherEventHistory(IOtherEventHistory item);

        IEnumerable<IAlarmHistory> GetAlarms(int lookBackDays);
        IEnumerable<ITrackHistory> GetShipTrack(string shipID,int lookBackDays);

        void ClearCache();

        String Folder{get;}
        void Archive();
        Action OnArchive{get;set;}

        List<NavTex> NavTexList { get; }
        List<NavTex> DisplayNavtexList { get; }
        int AvailableNavTexMessageCount { get; }
    }
}
