/*
 * Finds the archived event log that covers a given moment and serves its four histories through
 * IEventHistory. LoadFrom reads the archive time out of each file name, keeps the files archived
 * at or after the requested time, and opens the earliest of them with an NMEA_DBManager. The
 * history properties pass through to that manager and give empty lists when none is open, so
 * LoadFrom must run before they return anything.
 */
using Drasavo.IO.NMEA.DataModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Quamero.Sqlite
{
    /// <summary>
    /// Reads the event logs that NMEA_DBManager.Archive moved to &lt;folder&gt;/Archive
    /// (Eventlog_yyyyMMddHHmmss.db, named after the time they were archived).
    /// </summary>
    public class ArchiveDBReader : IEventHistory
    {
        /// <summary>
        /// NMEA_DBManager.Archive writes names with this format, and LoadFrom parses the same
        /// "yyyyMMddHHmmss" pattern back, so both must be changed together.
        /// </summary>
        public const string NameFormat = "Eventlog_{0:yyyyMMddHHmmss}.db";

        /// <summary>
        /// Null until LoadFrom finds a file; the history properties then fall back to empty lists.
        /// </summary>
        private NMEA_DBManager archive;

        public ArchiveDBReader(string folder)
        {
            Folder = Path.Combine(folder, "Archive");
        }

        public string Folder { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// Opens the first log archived after time (the one that holds time); with none, the
        /// lists are empty.
        /// </summary>
        public void LoadFrom(DateTime time)
        {
            // Cleared first so that a search that finds nothing leaves no earlier log open.
            archive = null;
            FileName = null;
            if (!Directory.Exists(Folder))
            {
                return;
            }
            var candidates = new List<(DateTime, string)>();
            foreach (string path in Directory.GetFiles(Folder, "Eventlog_*.db"))
            {
                DateTime archived;
                // The timestamp is read as UTC, as Archive writes it from DateTime.UtcNow. Time is
                // compared as given, so callers should pass UTC. Files whose suffix does not parse
                // are skipped.
                if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(path).Substring("Eventlog_".Length), "yyyyMMddHHmmss",
                    CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out archived) && archived >= time)
                {
                    candidates.Add((archived, Path.GetFileName(path)));
                }
            }
            if (candidates.Count > 0)
            {
                // The earliest archive at or after time is the one that was still live at that
                // time.
                FileName = candidates.OrderBy(c => c.Item1).First().Item2;
                // Opening runs the schema script, so any missing tables are added to the archived
                // file.
                archive = new NMEA_DBManager(Folder, FileName);
            }
        }

        /// <summary>
        /// Each call without a loaded archive returns a new empty list, so anything added to it is
        /// lost.
        /// </summary>
        public List<IAlarmHistory> AlarmHistory => archive?.AlarmHistory ?? new List<IAlarmHistory>();
        public List<INMEAHistory> NMEAHistory => archive?.NMEAHistory ?? new List<INMEAHistory>();
        public List<ITrackHistory> TrackHistory => archive?.TrackHistory ?? new List<ITrackHistory>();
        public List<IOtherEventHistory> OtherEventHistory => archive?.OtherEventHistory ?? new List<IOtherEventHistory>();
    }
}
