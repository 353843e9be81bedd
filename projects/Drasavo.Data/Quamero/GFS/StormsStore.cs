/*
 * Reads a JSON array of storm advisories from a file into StormData objects and wraps each in a
 * Storm. Storm keeps only tracks with coordinates and a parseable time, and drops observed points
 * older than five days. It reverses both track lists, joins them observed first and collects their
 * parsed times. Loading happens in the File setter, so constructing a StormsStore reads the file
 * at once; Close clears the list.
 */
using Drasavo.Data.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quamero.GFS
{
    public class StormsStore
    {
        private string file;
        private FileStream fs;
        public List<Storm> Storms { get; set; } = new List<Storm>();

        public StormsStore(string file) {
            File = file;
        }

        public string File {
            get { return file; }
            set {
                // Storms is appended to, not replaced, so setting File again adds the new file's
                // storms after those already held.
                file = value;
                try {
                    if (System.IO.File.Exists(file)) {
                        fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);

                        // The whole file is read as one string before deserializing, and each
                        // StormData becomes one Storm in file order.
                        using (StreamReader sr = new StreamReader(fs)) {
                            List<StormData> stormsData = JsonConvert.DeserializeObject<List<StormData>>(sr.ReadToEnd());
                            foreach (StormData stormData in stormsData) {
                                Storms.Add(new Storm(stormData));
                            }
                        }

                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }
                }
                catch (Exception ex) {
                    // On a read or parse failure the stream is released and the exception is
                    // passed to ExceptionHandler, not rethrown. Storms added before the failure
                    // stay in the list.
                    if(fs != null) {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Releases the stream if a load left it open, then sets Storms and the file name to null,
        /// so Storms needs a null check after this.
        /// </summary>
        public void Close() {
            if(fs != null) {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
            Storms = null;
            file = null;
        }
    }

    /// <summary>
    /// Main object containing storm data used for animations.
    /// </summary>
    public class Storm
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public List<ITrack> ObservedTracks { get; set; } = new List<ITrack>();
        public List<ITrack> ForecastTracks { get; set; } = new List<ITrack>();
        public List<ITrack> Tracks { get; set; } = new List<ITrack>();
        public List<DateTime> Timestamps { get; set; } = new List<DateTime>();
        public ITrack CurrentTrack { get; set; }
        public ITrack SelectedTrack { get; set; }

        /// <summary>
        /// Both lists come back reversed, so ObservedTracks[0] is the last kept observed entry in
        /// file order. With no kept observed entries, CurrentTrack and SelectedTrack stay null.
        /// </summary>
        public Storm(StormData stormData) {
            Name = stormData.StormName;
            // Category holds the raw code; GetCategory turns a code into a readable name.
            Category = stormData.MaxDevelopmentCategory;
            ObservedTracks = ProcessTracks<ObservedTrack>(stormData.ObservedTrack);
            ForecastTracks = ProcessTracks<ForecastTrack>(stormData.ForecastTrack);
            Tracks = ObservedTracks.Concat(ForecastTracks).ToList<ITrack>();
            Timestamps = GetValidTimestamps(Tracks);

            if (ObservedTracks.Count > 0) {
                CurrentTrack = ObservedTracks[0];
                SelectedTrack = CurrentTrack;
            }
        }

        /// <summary>
        /// Because ForecastTracks is reversed, Last() is the first kept forecast entry in file
        /// order; null when there are none.
        /// </summary>
        public ITrack ClosestForecast {
            get {
                if (ForecastTracks.Count > 0) {
                    return ForecastTracks.Last();
                }
                else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Get a readable version of the storm category.
        /// </summary>
        /// <param name="code">storm code</param>
        /// <returns>facilitated storm code</returns>
        public static string GetCategory(string code) {
            // A code not in the table falls back to "Unknown", the same text the XX code maps to.
            if (!stormCategories.ContainsKey(code)) {
                return "Unknown";
            }
            else {
                return stormCategories[code];
            }
        }

        private static Dictionary<string, string> stormCategories = new Dictionary<string, string> {
            { "XX", "Unknown" },
            { "DS", "Dissipating" },
            { "IN", "Inland" },
            { "PT", "Post-Tropical Cyclone" },
            { "LO", "Low Pressure Center" },
            { "SS", "Subtropical Storm" },
            { "TD", "Tropical Depression" },
            { "TS", "Tropical Storm" },
            { "TC1", "Tropical Cyclone 1" },
            { "TC2", "Tropical Cyclone 2" },
            { "TC3", "Tropical Cyclone 3" },
            { "TC4", "Tropical Cyclone 4" },
            { "TC5", "Tropical Cyclone 5" }
        };

        /// <summary>
        /// Skips a track missing Lon or Lat or whose time does not parse. For a ForecastTrack, Time
        /// is first overwritten on the same object with its ForecastTime. Only observed tracks are
        /// age-checked: one timed six days before now is dropped, while a forecast of any age is
        /// kept. A null list gives an empty result, and the kept tracks come back in reverse order.
        /// </summary>
        private List<ITrack> ProcessTracks<T>(List<T> tracks) where T : ITrack {
            List<ITrack> processedTrack = new List<ITrack>();

            foreach (T track in tracks ?? new List<T>()) {
                if (track.Lon == null) {
                    continue;
                }

                if (track.Lat == null) {
                    continue;
                }

                if (track is ForecastTrack st) {
                    track.Time = st.ForecastTime;
                }

                // filter out old tracks
                DateTime time;
                if (!DateTime.TryParse(track.Time, out time)) {
                    continue;
                }

                if (track is ObservedTrack) {
                    if (time < DateTime.Now.AddDays(-5)) {
                        continue;
                    }
                }

                processedTrack.Add(track);
            }

            processedTrack.Reverse();
            return processedTrack;
        }

        /// <summary>
        /// Parses each track's Time again and skips any that fail; order follows the given list,
        /// observed then forecast.
        /// </summary>
        private List<DateTime> GetValidTimestamps(List<ITrack> tracks) {
            List<DateTime> timestamps = new List<DateTime>();

            foreach (ITrack track in tracks) {
                DateTime timestamp;
                if (DateTime.TryParse(track.Time, out timestamp)) {
                    timestamps.Add(timestamp);
                }
            }

            return timestamps;
        }
    }      

    /// <summary>
    /// Storm advisory data as read from the storms file.
    /// </summary>
    public class StormData
    {
        /// <summary>
        /// JsonProperty maps the snake_case keys of the file onto these properties.
        /// </summary>
        [JsonProperty(PropertyName = "atcf_id")]
        public string AtcfId { get; set; }

        [JsonProperty(PropertyName = "storm_name")]
        public string StormName { get; set; }

        [JsonProperty(PropertyName = "basin")]
        public string Basin { get; set; }

        [JsonProperty(PropertyName = "subbasin")]
        public string Subbasin { get; set; }

        [JsonProperty(PropertyName = "season")]
        public int Season { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool IsActive { get; set; }

        [JsonProperty(PropertyName = "advisory_number")]
        public int AdvisoryNumber { get; set; }

        [JsonProperty(PropertyName = "advisory_issuance_time")]
        public string AdvisoryIssuanceTime { get; set; }

        [JsonProperty(PropertyName = "max_development_category")]
        public string MaxDevelopmentCategory { get; set; }

        [JsonProperty(PropertyName = "max_sustained_wind")]
        public double MaxSustainedWind { get; set; }

        [JsonProperty(PropertyName = "dates_active")]
        public DatesActive DatesActive { get; set; }

        /// <summary>
        /// A missing key leaves this null, which ProcessTracks turns into an empty track list.
        /// </summary>
        [JsonProperty(PropertyName = "observed_track")]
        public List<ObservedTrack> ObservedTrack { get; set; }

        [JsonProperty(PropertyName = "forecast_track")]
        public List<ForecastTrack> ForecastTrack { get; set; }
    }

    /// <summary>
    /// Helper object related to StormData.
    /// </summary>
    public class DatesActive
    {
        [JsonProperty(PropertyName = "start")]
        public string Start { get; set; }

        [JsonProperty(PropertyName = "end")]
        public string End { get; set; }
    }
}
