/*
 * A stored GeoJSON zone with a vessel watchlist and alert flags. Created defaults to construction
 * time in UTC and the lifetime to seven days.
 */
using System;
using System.Collections.Generic;

namespace Quamero.Data.DataModel
{
    public class MonitoringZonesCollection
    {
        public DateTime Created { get; set; } = DateTime.UtcNow;

        public int TimeToLiveDays { get; set; } = 7;

        public MonitoringZonesCollection()
        {
        }

        public string ID { get; set; }

        public string GeoJSON { get; set; }

        public HashSet<string> VesselWatchlist { get; set; }

        public bool HasActiveEmailSubscription { get; set; }

        public bool RemainsInside { get; set; }
    }
   
}
