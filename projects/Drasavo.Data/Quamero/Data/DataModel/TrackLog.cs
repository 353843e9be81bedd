/*
 * Timestamped vessel position fixes with course and speed over ground, a source label and a time
 * to live in minutes. The interface exposes the position fields read-only, while TrackLog makes
 * them settable. TrackLog can be built from raw values, copied from any ITrackLog, or given a
 * custom lifetime.
 */
using System;

namespace Quamero.Data.DataModel
{
    public interface ITrackLog
    {
        float CoG { get; }
        string Key { get; }
        float Latitude { get; }
        float Longitude { get; }
        float SoG { get; }

        DateTime TimeStamp{get;set;}

        DateTime RequestedAt { get; set; }

        long TimeToLiveMins{get;set;}

        string Source { get; set; } 



    }

    public class TrackLog : ITrackLog
    {
        public TrackLog()
        {
            
        }
        /// <summary>
        /// TimeStamp falls back to the current UTC time when none is given. RequestedAt is always
        /// the construction time.
        /// </summary>
        public TrackLog(string key, float latitude, float longitude, float cog, float sog, string source, DateTime? timestamp = null )
        {
            this.Key = key;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.CoG = cog;
            this.SoG = sog;

            this.TimeStamp = timestamp ?? DateTime.UtcNow;
            this.RequestedAt = DateTime.UtcNow;

            // 180 days is 180 × 1440 = 259200 minutes, the default lifetime.
            this.TimeToLiveMins = (long) Math.Round(TimeSpan.FromDays(180).TotalMinutes);
            this.Source = source;

        }

        /// <summary>
        /// Copies all nine ITrackLog members, keeping the source's timestamps and lifetime instead
        /// of resetting them.
        /// </summary>
        public TrackLog(ITrackLog toCopy)
        {
            Key = toCopy.Key;
            Latitude = toCopy.Latitude;
            Longitude = toCopy.Longitude;
            CoG = toCopy.CoG;
            SoG = toCopy.SoG;
            TimeToLiveMins = toCopy.TimeToLiveMins;
            TimeStamp = toCopy.TimeStamp;
            RequestedAt = toCopy.RequestedAt;
            Source = toCopy.Source;
        }

        /// <summary>
        /// Passes no timestamp to the base constructor, so TimeStamp is the current time. A
        /// timeToLiveMins of 0 or less keeps the 259200-minute default.
        /// </summary>
        public TrackLog(string key, float latitude, float longitude, float cog, float sog, string source, long timeToLiveMins) :
            this(key, latitude, longitude, cog, sog, source)
        {
            if ( timeToLiveMins > 0)
            {
                this.TimeToLiveMins = timeToLiveMins;
            }


        }

        public string Key { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        public float CoG { get; set; }
        public float SoG { get; set; }


        public long TimeToLiveMins { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTime RequestedAt { get; set; }

        public string Source { get; set; }

        
    }
}
