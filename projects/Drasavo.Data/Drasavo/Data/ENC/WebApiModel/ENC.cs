/*
 * Data classes exchanged with a web API: chart status, access logs, vessel tracks, alarms,
 * configuration and self-test results. The report classes load from XML by deserialising a fresh
 * copy and copying its fields into themselves. Any failure goes to ExceptionHandler and leaves the
 * instance as it was. Each collection drops duplicates as items are added and gives every item a
 * back-reference to itself, which is hidden from XML and JSON. Duplicates are judged by the item's
 * equality for ENC and ENCAccessLog, and by timestamp for VesselTrack.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Drasavo.Data.API;
using Drasavo.Data.General;
using Drasavo.Data.ENC;
using Newtonsoft.Json;

namespace Drasavo.Data.ENC.WebApiModel
{
    public class ENC : AbstractXMLSerialisable
    {
        public ENC() { }

        public string ProductType { get; set; }
        
        public string ShortName { get; set; }
        
        public int Edition { get; set; }
        
        public int UpdatedTo { get; set; }

        public DateTime ExpiryDate { get; set; }

        public int S63ErrorCode { get; set; }

        public string UpdateStatus { get; set; }

        public DateTime ReferenceDate { get; set; }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                // XmlSerializer creates a new ENC, so each property is copied across by hand. The
                // Collection back-reference is not read and keeps its current value.
                XmlSerializer serializer = new XmlSerializer(typeof(ENC));
                ENC data = (ENC)serializer.Deserialize(fs);
                this.ProductType = data.ProductType;
                this.ShortName = data.ShortName;
                this.Edition = data.Edition;
                this.UpdatedTo = data.UpdatedTo;
                this.ExpiryDate = data.ExpiryDate;
                this.S63ErrorCode = data.S63ErrorCode;
                this.UpdateStatus = data.UpdateStatus;
                this.ReferenceDate = data.ReferenceDate;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Ignored by both serialisers, so writing an ENC does not follow the reference into its
        /// collection and back to the ENC.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public ENCCollection Collection { get; set; }

    }

    [Serializable]
    public class ENCCollection : System.Collections.Generic.IEnumerable<ENC>
    {
        [XmlIgnore]
        private System.Collections.Generic.HashSet<ENC> items = new System.Collections.Generic.HashSet<ENC>();

        /// <summary>
        /// XmlSerializer fills IEnumerable types through a public Add method. Anything that isn't
        /// an ENC is skipped without error.
        /// </summary>
        public void Add(object obj)
        {
            if (obj is ENC)
            {
                this.AddItem(obj as ENC);
            }
        }

        /// <summary>
        /// Membership uses the HashSet's equality for ENC. An item already present is not added
        /// again, but it still gets its back-reference set.
        /// </summary>
        public void AddItem(ENC item)
        {
            if (!this.items.Contains(item))
            {
                this.items.Add(item);
            }
            item.Collection = this;
        }

        public System.Collections.Generic.IEnumerator<ENC> GetEnumerator()
        {
            // HashSet enumeration has no guaranteed order, so items need not come back in
            // insertion order.
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

    }

    public class ReportSummary
    {
        public string OnBoardCount { get; set; }
        public string OnBoardUpToDateCount { get; set; }
        public string OnBoardNoUpToDateCount { get; set; }
        public string PermittedCount { get; set; }
    }

    public class ReportHeader
    {
        public string ReportDate { get; set; }
        public string ProgramVersion { get; set; }
    }

    public class SelfTestReport : AbstractXMLSerialisable
    {
        public System.Collections.Generic.List<SystemTest> Items { get; set; }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SelfTestReport));
                SelfTestReport report = (SelfTestReport)serializer.Deserialize(fs);
                // Takes the deserialised list itself, not a copy of its items.
                this.Items = report.Items;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }

    public class ENCAccessLog
    {

        public ENCAccessLog() { }

        public string ProductType { get; set; }

        public string ShortName { get; set; }

        public int Edition { get; set; }

        public int UpdatedTo { get; set; }

        public DateTime AccesDate { get; set; }

        public int AccessType { get; set; }

        public DateTime ExpiryDate { get; set; }

        public int S63ErrorCode { get; set; }

        /// <summary>
        /// Equality rests on AccesDate, ShortName and AccessType only. Two logs that differ just in
        /// Edition or ExpiryDate compare equal.
        /// </summary>
        public static bool operator == (ENCAccessLog obj1, ENCAccessLog obj2)
        {
            return obj1.AccesDate == obj2.AccesDate &&
                    obj1.ShortName == obj2.ShortName &&
                    obj1.AccessType == obj2.AccessType;
        }

        public static bool operator != (ENCAccessLog obj1, ENCAccessLog obj2)
        {
            // The exact negation of ==: true when any of the three fields differs.
            return obj1.AccesDate != obj2.AccesDate ||
                    obj1.ShortName != obj2.ShortName ||
                    obj1.AccessType != obj2.AccessType;
        }

        public override bool Equals(object obj)
        {
            return obj is ENCAccessLog &&
                ((ENCAccessLog)obj).AccesDate == this.AccesDate &&
                    ((ENCAccessLog)obj).ShortName == this.ShortName &&
                    ((ENCAccessLog)obj).AccessType == this.AccessType;
        }

        /// <summary>
        /// XORs the hashes of the same three fields that Equals compares, so equal logs hash alike,
        /// as the HashSet in ENCAccessLogCollection needs.
        /// </summary>
        public override int GetHashCode()
        {
            return this.AccesDate.GetHashCode() ^
                this.ShortName.GetHashCode() ^
                this.AccessType.GetHashCode();
        }

        [XmlIgnore]
        [JsonIgnore]
        public ENCAccessLogCollection ENCAccessLogCollection { get; set; }

    }

    [Serializable]
    public class ENCAccessLogCollection : System.Collections.Generic.IEnumerable<ENCAccessLog>
    {
        [XmlIgnore]
        private System.Collections.Generic.HashSet<ENCAccessLog> items = new System.Collections.Generic.HashSet<ENCAccessLog> ();

        public ENCAccessLogCollection() { }

        /// <summary>
        /// Each log goes through Add, so duplicates collapse. Three logs where two share date,
        /// short name and access type give a collection of two.
        /// </summary>
        public ENCAccessLogCollection(System.Collections.Generic.IEnumerable<ENCAccessLog> items)
        {
            foreach (ENCAccessLog log in items)
            {
                this.Add(log);
            }
        }

        public void Add(object obj)
        {
            if (obj is ENCAccessLog)
            {
                this.AddItem(obj as ENCAccessLog);
            }
        }

        public void AddItem(ENCAccessLog item)
        {
            if (!this.items.Contains(item))
            {
                this.items.Add(item);
            }
            item.ENCAccessLogCollection = this;
        }

        public System.Collections.Generic.IEnumerator<ENCAccessLog> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

    }

    public class ENCAccessReport : AbstractXMLSerialisable
    {
        public ENCAccessLogCollection ENCAccessLogCollection { get; set; }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ENCAccessReport));
                ENCAccessReport report = (ENCAccessReport)serializer.Deserialize(fs);
                // Replaces the current collection with the deserialised one.
                this.ENCAccessLogCollection = report.ENCAccessLogCollection;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }

    public class VesselTrack
    {

        public static int TimeToLiveDays = 60;

        public VesselTrack() { }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Cog { get; set; }

        public double Sog { get; set; }

        public DateTime DateTime { get; set; }

        public long TimeToLiveMins { get; set; }

        public string Source { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public TrackCollection TrackCollection { get; set; }
       
    }

    [Serializable]
    public class TrackCollection : System.Collections.Generic.IEnumerable<VesselTrack>
    {
        /// <summary>
        /// Keyed by timestamp, so only one track per DateTime is kept.
        /// </summary>
        [XmlIgnore]
        private System.Collections.Generic.Dictionary<DateTime, VesselTrack> items = new System.Collections.Generic.Dictionary<DateTime, VesselTrack>();

        public TrackCollection() { }

        public TrackCollection(System.Collections.Generic.IEnumerable<VesselTrack> items)
        {
            foreach (VesselTrack track in items)
            {
                this.Add(track);
            }
        }

        public void Add(object obj)
        {
            if (obj is VesselTrack)
            {
                this.AddItem(obj as VesselTrack);
            }
        }

        public void AddItem(VesselTrack item)
        {
            // A later track with the same DateTime is dropped even if its position differs, yet it
            // still points back to this collection.
            if (!this.items.ContainsKey(item.DateTime))
            {
                this.items.Add(item.DateTime, item);
            }
            item.TrackCollection = this;
        }

        public System.Collections.Generic.IEnumerator<VesselTrack> GetEnumerator()
        {
            return this.items.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.items.Values.GetEnumerator();
        }

    }

    public class TrackLogReport : AbstractXMLSerialisable
    {
        public TrackCollection TrackCollection { get; set; }

        public TrackLogReport()
        {
            // Starts with an empty collection so MapReport and enumeration work before any
            // ReadFromStream. A successful read replaces it.
            this.TrackCollection = new TrackCollection();
        }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TrackLogReport));
                TrackLogReport report = (TrackLogReport)serializer.Deserialize(fs);
                this.TrackCollection = report.TrackCollection;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void MapReport(string machineID)
        {
            // Overwrites the Name of every track with the given machine ID.
            foreach (VesselTrack track in this.TrackCollection)
            {
                track.Name = machineID;
            }
        }
    }

    public class AlarmLog
    {
        public AlarmLog() { }

        public string Priority { get; set; }

        public string Device { get; set; }

        public string Message { get; set; }

        public string Status { get; set; }

        public DateTime DateTime { get; set; }
    }

    public class SystemConfiguration
    {
        public SystemConfiguration() { }

        public string Device { get; set; }

        public string Configuration { get; set; }
    }

    public class SystemTest
    {
        public SystemTest() { }

        public string Device { get; set; }

        public string Result { get; set; }
    }
}
