/*
 * Keeps the event log in one SQLite file: alarms, raw NMEA sentences, vessel track points and
 * other events, which include NAVTEX messages stored as XML. Every read and write opens its own
 * unpooled connection under one lock, reports failures through ExceptionHandler and does not
 * rethrow. The four history lists are read from the file on first use and kept. The Add methods
 * write a row and then append to the list only if it is already loaded, so the cache follows the
 * file without being read again. NavTexList is built from the other events and dropped whenever
 * they change. Archive renames the file, recreates an empty schema, clears every cache and then
 * calls OnArchive.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Quamero.Sqlite
{
    /// <summary>
    /// The event log on SQLite (Eventlog.db in the database folder): alarm, NMEA, track and other
    /// event histories, and the NAVTEX messages kept as other events. Lists are read from the
    /// file on first use and kept until ClearCache; Archive moves the file to
    /// Archive/Eventlog_yyyyMMddHHmmss.db and starts a new one.
    /// </summary>
    public class NMEA_DBManager : IDBManager
    {
        // --- Schema

        public const string FileName = "Eventlog.db";

        /// <summary>
        /// Every statement is IF NOT EXISTS, so the script runs harmlessly on each construction
        /// against an existing file. TrackHistories has no key and keeps duplicate points.
        /// OtherEventHistories is keyed by its text ID, so inserting an existing ID is rejected by
        /// the database.
        /// </summary>
        public const string Schema = @"
CREATE TABLE IF NOT EXISTS AlarmHistories (
    Sync_ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Device_ID TEXT, Message TEXT, Priority INTEGER, Status INTEGER, RaisedTime DATETIME, LogTime DATETIME);
CREATE TABLE IF NOT EXISTS NMEAHistories (
    Sync_ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Receiver_ID TEXT, Talker_ID TEXT, Sentence_ID TEXT, Sentence TEXT, Time_Stamp DATETIME, Log_Time DATETIME);
CREATE TABLE IF NOT EXISTS TrackHistories (
    Vessel_ID TEXT, Latitude REAL, Longitude REAL, CoG REAL, SoG REAL, Source TEXT, Time_Stamp DATETIME, Log_Time DATETIME);
CREATE INDEX IF NOT EXISTS IX_TrackHistories_Vessel ON TrackHistories (Vessel_ID, Time_Stamp);
CREATE TABLE IF NOT EXISTS OtherEventHistories (
    ID TEXT PRIMARY KEY, ObjectType TEXT, Status INTEGER, XML TEXT, Time_Stamp DATETIME, Log_Time DATETIME);";

        /// <summary>
        /// Serialises all file access of this instance, including Archive's move. Other instances
        /// on the same file do not share it.
        /// </summary>
        private readonly object locker = new object();
        /// <summary>
        /// Each list is null until first read, and null again after ClearCache.
        /// </summary>
        private List<IAlarmHistory> alarmHistory;
        private List<INMEAHistory> nmeaHistory;
        private List<ITrackHistory> trackHistory;
        private List<IOtherEventHistory> otherEventHistory;

        /// <summary>
        /// Opens the live log, Eventlog.db, in folder.
        /// </summary>
        public NMEA_DBManager(string folder) : this(folder, FileName)
        {
        }

        /// <summary>
        /// A log file of another name in the folder (an archived log).
        /// </summary>
        public NMEA_DBManager(string folder, string fileName)
        {
            Folder = folder;
            FilePath = Path.Combine(folder, fileName);
            // Creates the folder, the file and the tables when they are missing. Failures are only
            // reported, so construction still succeeds when the file cannot be created.
            CreateDatabase(FilePath, false);
        }

        public string Folder { get; private set; }

        public string FilePath { get; private set; }

        public Action OnArchive { get; set; }

        /// <summary>
        /// The event log of an installation rooted at targetFolder.
        /// </summary>
        public static string GetTargetPath(string targetFolder)
        {
            // For example, targetFolder "root" gives root/Database/Eventlog.db.
            return Path.Combine(targetFolder, "Database", FileName);
        }

        /// <summary>
        /// Creates the event log of an installation (see GetTargetPath); with overwrite an existing
        /// log is replaced by an empty one.
        /// </summary>
        public static void Deploy(string rootFolder, bool overwrite)
        {
            CreateDatabase(GetTargetPath(rootFolder), overwrite);
        }

        private static void CreateDatabase(string path, bool overwrite)
        {
            try
            {
                // GetFullPath gives a bare file name a directory, so that CreateDirectory has a
                // path to work on.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                if (overwrite && File.Exists(path))
                {
                    // Closes any pooled connections so that none holds the file open while it is
                    // deleted.
                    SqliteConnection.ClearAllPools();
                    File.Delete(path);
                }
                // Opening creates the file when it is absent, which is the Microsoft.Data.Sqlite
                // default mode.
                using (SqliteConnection connection = Open(path))
                using (SqliteCommand command = new SqliteCommand(Schema, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "NMEA_DBManager.CreateDatabase " + path);
            }
        }

        private static SqliteConnection Open(string path)
        {
            // With pooling off, disposing the connection really closes the file. That lets Archive
            // move the file right after any earlier call.
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder() { DataSource = path, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs one statement. Null parameter values become DBNull, because AddWithValue does not
        /// accept null. Errors are reported and swallowed, so the caller cannot tell whether the
        /// row was written.
        /// </summary>
        private void Execute(string sql, params (string, object)[] parameters)
        {
            lock (locker)
            {
                try
                {
                    using (SqliteConnection connection = Open(FilePath))
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        foreach (var (name, value) in parameters)
                        {
                            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                        }
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "NMEA_DBManager " + sql);
                }
            }
        }

        /// <summary>
        /// Returns every row read before an error. If the connection or command fails, the list is
        /// empty.
        /// </summary>
        private List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string, object)[] parameters)
        {
            List<T> list = new List<T>();
            lock (locker)
            {
                try
                {
                    using (SqliteConnection connection = Open(FilePath))
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        foreach (var (name, value) in parameters)
                        {
                            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                        }
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(read(reader));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "NMEA_DBManager " + sql);
                }
            }
            return list;
        }

        /// <summary>
        /// A NULL text column becomes null, and a NULL time becomes DateTime.MinValue.
        /// AddToOtherEventHistory treats MinValue as "not set".
        /// </summary>
        private static string Text(SqliteDataReader r, int i) { return r.IsDBNull(i) ? null : r.GetString(i); }
        private static DateTime Time(SqliteDataReader r, int i) { return r.IsDBNull(i) ? DateTime.MinValue : r.GetDateTime(i); }

        // --- Reading

        private static AlarmHistory ReadAlarm(SqliteDataReader r)
        {
            // The ordinals follow the column order of AlarmColumns. Priority and Status are read
            // with GetInt32, so a NULL in either stops the query at that row.
            return new AlarmHistory() { Sync_ID = r.GetInt32(0), Device_ID = Text(r, 1), Message = Text(r, 2), Priority = r.GetInt32(3), Status = r.GetInt32(4), RaisedTime = Time(r, 5), LogTime = Time(r, 6) };
        }

        private static NMEAHistory ReadNMEA(SqliteDataReader r)
        {
            return new NMEAHistory() { Sync_ID = r.GetInt32(0), Receiver_ID = Text(r, 1), Talker_ID = Text(r, 2), Sentence_ID = Text(r, 3), Sentence = Text(r, 4), Time_Stamp = Time(r, 5), Log_Time = Time(r, 6) };
        }

        private static TrackHistory ReadTrack(SqliteDataReader r)
        {
            // The REAL columns are read with GetFloat, which narrows them to single precision.
            return new TrackHistory() { Vessel_ID = Text(r, 0), Latitude = r.GetFloat(1), Longitude = r.GetFloat(2), CoG = r.GetFloat(3), SoG = r.GetFloat(4), Source = Text(r, 5), Time_Stamp = Time(r, 6), Log_Time = Time(r, 7) };
        }

        private static OtherEventHistory ReadOther(SqliteDataReader r)
        {
            return new OtherEventHistory() { ID = Text(r, 0), ObjectType = Text(r, 1), Status = r.GetInt32(2), XML = Text(r, 3), Time_Stamp = Time(r, 4), Log_Time = Time(r, 5) };
        }

        /// <summary>
        /// The column positions in these select lists are the ordinals that the Read methods use,
        /// so they must stay in step.
        /// </summary>
        private const string AlarmColumns = "select Sync_ID, Device_ID, Message, Priority, Status, RaisedTime, LogTime from AlarmHistories";
        private const string NMEAColumns = "select Sync_ID, Receiver_ID, Talker_ID, Sentence_ID, Sentence, Time_Stamp, Log_Time from NMEAHistories";
        private const string TrackColumns = "select Vessel_ID, Latitude, Longitude, CoG, SoG, Source, Time_Stamp, Log_Time from TrackHistories";
        private const string OtherColumns = "select ID, ObjectType, Status, XML, Time_Stamp, Log_Time from OtherEventHistories";

        // --- IEventHistory

        public List<IAlarmHistory> AlarmHistory
        {
            // Loaded once, in time order. An empty result, or one cut short by an error, is cached
            // too and not queried again until ClearCache. Later Adds append without sorting, so
            // the order holds only while items arrive in time order.
            get { return alarmHistory ?? (alarmHistory = Query<IAlarmHistory>(AlarmColumns + " order by RaisedTime", ReadAlarm)); }
        }

        public List<INMEAHistory> NMEAHistory
        {
            get { return nmeaHistory ?? (nmeaHistory = Query<INMEAHistory>(NMEAColumns + " order by Time_Stamp", ReadNMEA)); }
        }

        public List<ITrackHistory> TrackHistory
        {
            get { return trackHistory ?? (trackHistory = Query<ITrackHistory>(TrackColumns + " order by Time_Stamp", ReadTrack)); }
        }

        public List<IOtherEventHistory> OtherEventHistory
        {
            get { return otherEventHistory ?? (otherEventHistory = Query<IOtherEventHistory>(OtherColumns + " order by Time_Stamp", ReadOther)); }
        }

        // --- Writing

        public void AddToAlarmHistories(IAlarmHistory alm)
        {
            Execute("insert into AlarmHistories (Device_ID, Message, Priority, Status, RaisedTime, LogTime) values (@d, @m, @p, @s, @r, @l)",
                ("@d", alm.Device_ID), ("@m", alm.Message), ("@p", alm.Priority), ("@s", alm.Status), ("@r", alm.RaisedTime), ("@l", alm.LogTime));
            // The item is appended only when the list is already loaded; otherwise the next read
            // picks the row up from the file.
            alarmHistory?.Add(alm);
        }

        public void AddToNMEAHistories(INMEAHistory item)
        {
            Execute("insert into NMEAHistories (Receiver_ID, Talker_ID, Sentence_ID, Sentence, Time_Stamp, Log_Time) values (@r, @t, @s, @x, @ts, @l)",
                ("@r", item.Receiver_ID), ("@t", item.Talker_ID), ("@s", item.Sentence_ID), ("@x", item.Sentence), ("@ts", item.Time_Stamp), ("@l", item.Log_Time));
            nmeaHistory?.Add(item);
        }

        public void AddToTrackHistories(ITrackHistory item)
        {
            Execute("insert into TrackHistories (Vessel_ID, Latitude, Longitude, CoG, SoG, Source, Time_Stamp, Log_Time) values (@v, @la, @lo, @c, @s, @src, @ts, @l)",
                ("@v", item.Vessel_ID), ("@la", item.Latitude), ("@lo", item.Longitude), ("@c", item.CoG), ("@s", item.SoG), ("@src", item.Source), ("@ts", item.Time_Stamp), ("@l", item.Log_Time));
            trackHistory?.Add(item);
        }

        public void AddToOtherEventHistory(IOtherEventHistory item)
        {
            // A missing ID and Log_Time are filled in on the caller's object before the insert, so
            // the caller sees the values that were stored.
            if (string.IsNullOrEmpty(item.ID))
            {
                item.ID = Guid.NewGuid().ToString();
            }
            if (item.Log_Time == DateTime.MinValue)
            {
                item.Log_Time = DateTime.UtcNow;
            }
            Execute("insert into OtherEventHistories (ID, ObjectType, Status, XML, Time_Stamp, Log_Time) values (@id, @o, @s, @x, @ts, @l)",
                ("@id", item.ID), ("@o", item.ObjectType), ("@s", item.Status), ("@x", item.XML), ("@ts", item.Time_Stamp), ("@l", item.Log_Time));
            otherEventHistory?.Add(item);
            // Dropped so that the next NavTexList read rebuilds it with the new entry.
            navTexList = null;
        }

        /// <summary>
        /// Writes status, XML and time stamp of the entry with the same ID; returns the rows changed.
        /// </summary>
        public int UpdateOtherEventHistory(IOtherEventHistory item)
        {
            // Stays 0 when no row has the ID or the update fails.
            int changed = 0;
            lock (locker)
            {
                try
                {
                    using (SqliteConnection connection = Open(FilePath))
                    using (SqliteCommand command = new SqliteCommand("update OtherEventHistories set Status = @s, XML = @x, Time_Stamp = @ts where ID = @id", connection))
                    {
                        command.Parameters.AddWithValue("@s", item.Status);
                        // Only the file is updated. The cached lists and NavTexList keep their
                        // objects, and NAVTEX messages parsed from the old XML stay until
                        // ClearCache.
                        command.Parameters.AddWithValue("@x", (object)item.XML ?? DBNull.Value);
                        command.Parameters.AddWithValue("@ts", item.Time_Stamp);
                        command.Parameters.AddWithValue("@id", (object)item.ID ?? DBNull.Value);
                        changed = command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "NMEA_DBManager.UpdateOtherEventHistory");
                }
            }
            return changed;
        }

        // --- Queries

        public IEnumerable<IAlarmHistory> GetAlarms(int lookBackDays)
        {
            // Not cached; each call queries the file. For example, lookBackDays 7 keeps alarms
            // raised in the last seven days by UTC clock.
            return Query<IAlarmHistory>(AlarmColumns + " where RaisedTime >= @from order by RaisedTime", ReadAlarm, ("@from", DateTime.UtcNow.AddDays(-lookBackDays)));
        }

        public IEnumerable<ITrackHistory> GetShipTrack(string shipID, int lookBackDays)
        {
            // COLLATE NOCASE makes the vessel ID match regardless of letter case, so "abc" finds
            // rows stored as "ABC".
            return Query<ITrackHistory>(TrackColumns + " where Vessel_ID = @v COLLATE NOCASE and Time_Stamp >= @from order by Time_Stamp", ReadTrack,
                ("@v", shipID), ("@from", DateTime.UtcNow.AddDays(-lookBackDays)));
        }

        /// <summary>
        /// Forces every list, and NavTexList, to be read from the file again on next use.
        /// </summary>
        public void ClearCache()
        {
            alarmHistory = null;
            nmeaHistory = null;
            trackHistory = null;
            otherEventHistory = null;
            navTexList = null;
        }

        /// <summary>
        /// Moves the log to Archive/Eventlog_yyyyMMddHHmmss.db under the folder and starts an
        /// empty one.
        /// </summary>
        public void Archive()
        {
            // The lock is held across the move and the recreation, so no other call of this
            // instance opens the file halfway through.
            lock (locker)
            {
                try
                {
                    string archiveFolder = Path.Combine(Folder, "Archive");
                    Directory.CreateDirectory(archiveFolder);
                    // The name is stamped with UTC to the second, and the overwrite flag of
                    // File.Move replaces an archive made in the same second.
                    string target = Path.Combine(archiveFolder, string.Format(ArchiveDBReader.NameFormat, DateTime.UtcNow));
                    if (File.Exists(FilePath))
                    {
                        File.Move(FilePath, target, true);
                    }
                    // Recreates an empty log at the same path before the caches are cleared, so
                    // the next reads see the new file.
                    CreateDatabase(FilePath, false);
                    ClearCache();
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "NMEA_DBManager.Archive");
                }
            }
            // Called after the lock is released, and also when archiving failed.
            OnArchive?.Invoke();
        }

        // --- NAVTEX

        private List<NavTex> navTexList;

        /// <summary>
        /// The NAVTEX messages logged as other events, each with its log entry as Parent.
        /// </summary>
        public List<NavTex> NavTexList
        {
            get
            {
                // Built lazily from OtherEventHistory, which loads it if needed. Only entries
                // whose ObjectType equals the NavTex type's full name are parsed.
                if (navTexList == null)
                {
                    List<NavTex> list = new List<NavTex>();
                    foreach (IOtherEventHistory entry in OtherEventHistory.Where(x => x.ObjectType == typeof(NavTex).ToString()))
                    {
                        // Parent links each message to its log entry, whose Status decides whether
                        // the message is suppressed.
                        NavTex navTex = new NavTex() { Parent = entry };
                        navTex.LoadFromString(entry.XML);
                        list.Add(navTex);
                    }
                    navTexList = list;
                }
                return navTexList;
            }
        }

        /// <summary>
        /// NavTexList without the suppressed messages.
        /// </summary>
        public List<NavTex> DisplayNavtexList
        {
            // Recomputed as a new list on each call. A message without a Parent is always shown.
            get { return NavTexList.Where(n => n.Parent == null || n.Parent.Status != (int)NavTexMessageStatus.Suppressed).ToList(); }
        }

        public int AvailableNavTexMessageCount
        {
            // Counts the unread messages among those that are shown.
            get { return DisplayNavtexList.Count(n => !n.IsRead); }
        }

        /// <summary>
        /// The closed NAVTEX areas that hold the point (x longitude, y latitude).
        /// </summary>
        public IEnumerable<IMsiPolyLine> Contains(GPoint point)
        {
            // A lazy iterator: the shown messages are gathered only when enumeration starts.
            foreach (NavTex navTex in DisplayNavtexList)
            {
                // Only closed polylines are treated as areas; open lines never match.
                foreach (IMsiPolyLine area in navTex.MsiList.OfType<IMsiPolyLine>().Where(a => a.IsCLosed))
                {
                    if (Inside(area, point))
                    {
                        yield return area;
                    }
                }
            }
        }

        /// <summary>
        /// An even-odd ray test on longitude and latitude taken as plane x and y. A ray runs from
        /// the point towards larger longitude, and every edge it crosses flips the result. j trails
        /// i, so the first edge joins the last vertex to the first and closes the ring. Example:
        /// square 0..2 by 0..2, point (1, 1). Only the two vertical edges straddle latitude 1. The
        /// edge at longitude 2 crosses at x 2, and 1 &lt; 2 flips the result; the edge at longitude
        /// 0 crosses at 0 and does not. One flip means inside. With no vertices the result is
        /// false.
        /// </summary>
        private static bool Inside(IMsiPolyLine area, GPoint point)
        {
            bool inside = false;
            var p = area.Positions;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            {
                // The straddle test excludes horizontal edges, so the division below never has a
                // zero denominator.
                if (((p[i].Latitude > point.y) != (p[j].Latitude > point.y))
                    && (point.x < (p[j].Longitude - p[i].Longitude) * (point.y - p[i].Latitude) / (p[j].Latitude - p[i].Latitude) + p[i].Longitude))
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
