/*
 * One position report of a track: location, course and speed over ground, its source, two UTC
 * times and a lifetime in minutes.
 */
using System;

namespace Quamero.Ends.WebClient.Model
{
	public class TrackLog : ITrackLog
	{
		public TrackLog()
		{

		}

		/// <summary>
		/// Both times come from separate UtcNow reads. The lifetime defaults to TimeToLiveDays in
		/// minutes, so 60 days gives 60 × 1440 = 86400.
		/// </summary>
		public TrackLog(string key, float latitude, float longitude, float cog, float sog, string source)
		{
			Key = key;
			Latitude = latitude;
			Longitude = longitude;
			CoG = cog;
			SoG = sog;
			TimeStamp = DateTime.UtcNow;
			RequestedAt = DateTime.UtcNow;
			TimeToLiveMins = Convert.ToInt64(Math.Round(new TimeSpan(TimeToLiveDays, 0, 0, 0).TotalMinutes));
			Source = source;
		}


		/// <summary>
		/// A timeToLiveMins of zero or less keeps the default lifetime set by the chained
		/// constructor.
		/// </summary>
		public TrackLog(string key, float latitude, float longitude, float cog, float sog, string source, long timeToLiveMins) : this(key, latitude, longitude, cog, sog, source)
		{
			if (timeToLiveMins > 0)
				TimeToLiveMins = timeToLiveMins;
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

		/// <summary>
		/// Static and read only at construction, so a change affects only TrackLogs created
		/// afterwards.
		/// </summary>
		public static int TimeToLiveDays = 60;
	}

	public interface ITrackLog
	{
		float CoG { get; }
		string Key { get; }
		float Latitude { get; }
		float Longitude { get; }
		float SoG { get; }

		DateTime TimeStamp { get; set; }

		DateTime RequestedAt { get; set; }

		long TimeToLiveMins { get; set; }

		string Source { get; set; }
	}
}
