/*
 * Wraps several external station and tide application objects for the navigation program.
 * SDKHelper probes or lazily creates them, keeps static flags for which ones are usable, and turns
 * their XML replies into Tide dictionaries and station-detail objects. The three query classes
 * build a route or extent request, pass it to one application through SDKHelper, and parse the
 * returned details string into an XDocument. When RemoteInterfaceEnabled is set, DeploymentDetails
 * instead sends a binary UDP query to a local service on port 11000 through PRIRORIOQueryClient,
 * and the PRIRORIORemote subclasses' Read and Write define the wire layout. DeploymentDetails
 * should run first, because the lazy getters only create an application once its flag is true.
 */
namespace Drasavo.ADPSDK
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading.Tasks;
	using System.Xml.Linq;
	using System.Xml.XPath;
	using Drasavo.Data.General;
	using Drasavo.Data.Navigation;
	using Drasavo.IO.Spatial;

    /// <summary>
    /// Finds light stations near a route or inside a box through SDKHelper.ADLL and returns their
    /// details as XML. Any failure, including a null ADLL when lights are not enabled, goes to
    /// ExceptionHandler, and whatever was filled in so far is returned.
    /// </summary>
    public class ADLLQuery
    {
        /// <summary>
        /// Serializes the route with GetRouteDocument and asks for lights within the given
        /// distance, which is multiplied by GeogPosition.METERSinNAUTICALMILE before the call. It
        /// then fetches details for the returned station list. Only Details is set here;
        /// Predictions stays null.
        /// </summary>
        public StationQueryResults PredictForRoute(Route route, double within)
        {
            var results = new StationQueryResults();
            try
            {
                XDocument routeDoc = SDKHelper.GetRouteDocument(route);
                string stations = SDKHelper.ADLL.LightsOnRoute(routeDoc.ToString(), within * GeogPosition.METERSinNAUTICALMILE);
                // A null or empty station list means nothing was found, so the details call is
                // skipped and Details stays null.
                if (!String.IsNullOrEmpty(stations))
                    results.Details = XDocument.Parse(SDKHelper.ADLL.LightsDetails(stations));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
        /// <summary>
        /// Passes the larger y, then the smaller y, then the larger x, then the smaller x, so start
        /// and end may be any two opposite corners. For example, start (x -5, y 50) and end (x 2, y
        /// 48) give 50, 48, 2, -5.
        /// </summary>
        public StationQueryResults ForArea(GPoint start, GPoint end)
        {
            var results = new StationQueryResults();
            try
            {
                string lights = SDKHelper.ADLL.LightsInExtent(
                    Math.Max(start.y, end.y),
                    Math.Min(start.y, end.y),
                    Math.Max(start.x, end.x),
                    Math.Min(start.x, end.x), true);
                // A whitespace-only reply is treated as no lights and leaves Details null.
                if (!String.IsNullOrWhiteSpace(lights))
                    results.Details = XDocument.Parse(SDKHelper.ADLL.LightsDetails(lights));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
    }
    public class PRIRORIOQueryClient
    {
        /// <summary>
        /// Runs forever on the calling thread. Every half second it sends a DeploymentDetails query
        /// with text "Test" and prints the decoded Prediction. Receive blocks until a reply
        /// arrives, and any exception, including one from a malformed reply, is swallowed so the
        /// loop keeps going.
        /// </summary>
        static public void SendTestQueries()
        {
            while (true)
            {
                try
                {
                    var remoteQuery = new PRIRORIORemoteQuery() { QueryType = PRIRORIOQueryType.DeploymentDetails,QueryText="Test" };
                    byte[] datagram = remoteQuery.Buffer;
                    
                    UdpClient udpClient = new UdpClient();
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 11000);
                    udpClient.Connect(endPoint);
                    udpClient.Send(datagram, datagram.Length);
                    // Receive overwrites endPoint with the sender's address, and that is the
                    // address the log line prints.
                    var rData = udpClient.Receive(ref endPoint);
                    var rSPImage = new PRIRORIORemotQueryeResponse();
                    rSPImage.Buffer = rData;
                    Console.WriteLine("received response " +rSPImage.Prediction+"   from "+endPoint.ToString());
                }
                catch
                { }
                System.Threading.Thread.Sleep(500);
            }
        }
        /// <summary>
        /// Runs the send and the blocking receive on a pool task and waits at most 1000 ms. If no
        /// reply has been decoded by then, or a socket or decode error occurs, the returned object
        /// keeps its defaults: Suceeded false and empty Prediction and Details.
        /// </summary>
        static public PRIRORIORemotQueryeResponse SendQuery(PRIRORIORemoteQuery remoteQuery)
        {
            byte[] buffer = remoteQuery.Buffer;
            var response = new PRIRORIORemotQueryeResponse();
            Task t = Task.Run(() =>
            {
                try
                {
                    UdpClient udpClient = new UdpClient();
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 11000);
                    udpClient.Connect(endPoint);
                    udpClient.Send(buffer, buffer.Length);
                    var rData = udpClient.Receive(ref endPoint);
                    response.Buffer = rData;
                }
                catch
                { }
            });
            // The bool from Wait is ignored; callers can tell success only from Suceeded.
            t.Wait(1000);
            return response;
        }
    }
    /// <summary>
    /// Base for messages carried as one datagram. Subclasses override Write and Read with the same
    /// field order, so a buffer produced by one side decodes on the other.
    /// </summary>
    public class PRIRORIORemote
    {
        public byte[] Buffer
        {
            get
            {
                // Write fills the stream. Disposing the BinaryWriter first flushes it, and
                // MemoryStream.ToArray still returns the bytes after the stream is closed.
                using var outMemoryStream = new MemoryStream();
                using (var streamWriter = new BinaryWriter(outMemoryStream))
                    Write(streamWriter);
                return outMemoryStream.ToArray();

            }
            set
            {
                // Decodes into this object from the given bytes. Too short a buffer makes Read
                // throw EndOfStreamException, leaving the fields read so far already set.
                using var streamMemory = new MemoryStream(value);
                using var streamReader = new BinaryReader(streamMemory);
                Read(streamReader);
			}
        }

        /// <summary>
        /// Both base hooks do nothing, so a plain PRIRORIORemote encodes to an empty array.
        /// </summary>
        public virtual void Read(BinaryReader r)
        {
           
        }

        public virtual void Write(BinaryWriter w)
        {
           
        }
    }

    /// <summary>
    /// Request message. Write and Read must list the fields in the same order: Int32 query type, a
    /// length-prefixed string, a double, a bool, then North, South, East and West as doubles. With
    /// QueryText "Test" that comes to 4 + 5 + 8 + 1 + 32 = 50 bytes, the string costing one length
    /// byte plus four UTF-8 bytes.
    /// </summary>
    public class PRIRORIORemoteQuery: PRIRORIORemote
    {
        public PRIRORIOQueryType QueryType { get; set; }
        public string QueryText { get; set; } = string.Empty;
        public double WithIn { get; set; }
        public bool ByExtent { get; set; }
        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }

        public override void Read(BinaryReader r)
        {
            // Any Int32 is accepted here; a value that is not one of PRIRORIOQueryType's named
            // members still becomes that enum value.
            QueryType = (PRIRORIOQueryType)r.ReadInt32();
            QueryText = r.ReadString();
            WithIn = r.ReadDouble();
            ByExtent = r.ReadBoolean();
            North = r.ReadDouble();
            South = r.ReadDouble();
            East = r.ReadDouble();
            West = r.ReadDouble();
		}

        public override void Write(BinaryWriter w)
        {
                w.Write((int)QueryType);
                w.Write(QueryText);
                w.Write(WithIn);
                w.Write(ByExtent);
                w.Write(North);
                w.Write(South);
                w.Write(East);
                w.Write(West);
		}
    }

    /// <summary>
    /// Reply message laid out as a bool followed by two length-prefixed strings. DeploymentDetails
    /// reads Suceeded and Prediction from it.
    /// </summary>
    public class PRIRORIORemotQueryeResponse : PRIRORIORemote
    {
        public bool Suceeded { get; set; }
        public string Prediction { get; set; } = string.Empty;
        public string Details { get; set; } = string.Empty;

        public override void Read(BinaryReader r)
        {
            this.Suceeded = r.ReadBoolean();
            this.Prediction = r.ReadString();
            this.Details = r.ReadString();
        }

        public override void Write(BinaryWriter w)
        {
            w.Write(Suceeded);
            w.Write(Prediction);
            w.Write(Details);
        }
    }
    /// <summary>
    /// Same pattern as ADLLQuery, using the ADRS2 application's StationsOnRoute, StationsInExtent
    /// and StationsDetails calls.
    /// </summary>
    public class ADRS2Query
    {
        public StationQueryResults PredictForRoute(Route route, double within)
        {
            var results = new StationQueryResults();
            try
            {
                XDocument routeDoc = SDKHelper.GetRouteDocument(route);
                string stations = SDKHelper.ADRS2.StationsOnRoute(routeDoc.ToString(), within*GeogPosition.METERSinNAUTICALMILE);
                if (!String.IsNullOrEmpty(stations))
                    results.Details = XDocument.Parse(SDKHelper.ADRS2.StationsDetails(stations));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
        public StationQueryResults ForArea(GPoint start, GPoint end)
        {
            var results = new StationQueryResults();
            try
            {
                string stations = SDKHelper.ADRS2.StationsInExtent(
                    Math.Max(start.y, end.y),
                    Math.Min(start.y, end.y),
                    Math.Max(start.x, end.x),
                    Math.Min(start.x, end.x), true);
                if (!String.IsNullOrWhiteSpace(stations))
                    results.Details = XDocument.Parse(SDKHelper.ADRS2.StationsDetails(stations));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
    }

    /// <summary>
    /// Same pattern as ADLLQuery, using the ADRS6 application's station calls.
    /// </summary>
    public class ADRS6Query
    {
        public StationQueryResults PredictForRoute(Route route, double within)
        {
            var results = new StationQueryResults();
            try
            {
                XDocument routeDoc = SDKHelper.GetRouteDocument(route);
                string stations = SDKHelper.ADRS6.StationsOnRoute(routeDoc.ToString(), within * GeogPosition.METERSinNAUTICALMILE);
                if (!String.IsNullOrEmpty(stations))
                    results.Details = XDocument.Parse(SDKHelper.ADRS6.StationsDetails(stations));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
        public StationQueryResults ForArea(GPoint start, GPoint end)
        {
            var results = new StationQueryResults();
            try
            {
                string stations = SDKHelper.ADRS6.StationsInExtent(
                    Math.Max(start.y, end.y),
                    Math.Min(start.y, end.y),
                    Math.Max(start.x, end.x), 
                    Math.Min(start.x, end.x),
                    true);
                if (!String.IsNullOrWhiteSpace(stations))
                    results.Details = XDocument.Parse(SDKHelper.ADRS6.StationsDetails(stations));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return results;
        }
    }
    /// <summary>
    /// Holder for raw XML replies. Both fields are null until a query sets them, and the query
    /// classes here set only Details.
    /// </summary>
    public class StationQueryResults
    {
        public XDocument Predictions;
        public XDocument Details;
    }
    /// <summary>
    /// Process-wide static state: four enable flags and the cached application objects that the
    /// query classes and Show methods read.
    /// </summary>
    public class SDKHelper
    {
        /// <summary>
        /// When true, DeploymentDetails asks the UDP service instead of creating local application
        /// objects.
        /// </summary>
        static public bool RemoteInterfaceEnabled = false;
        static public bool TidesEnabled = false;
        static public bool ADRS2Enabled = false;
        static public bool ADRS6Enabled = false;
        static public bool ADLLEnabled = false;
        static public PRIRORIO.TotalTide.IApplication2 totalTidesApp;
        static public PRIRORIO.Lights.IApplication adll;
        static public PRIRORIO.ADRS2.IApplication adrs2;
        static public PRIRORIO.ADRS6.IApplication adrs6;
        /// <summary>
        /// Returns a text summary and sets the enable flags. In remote mode, a successful reply
        /// turns all four flags on; in every remote case the reply's Prediction is returned, and it
        /// is empty on timeout. Locally, each application is created in turn; if creation and the
        /// Name and BuildDate reads succeed, it adds a "Name Built date" line and its flag is set
        /// true, otherwise its flag is set false.
        /// </summary>
        public static string DeploymentDetails()
        {
            if (RemoteInterfaceEnabled)
            {
                // Only the query type is set; the other request fields go out at their defaults.
                var request = new PRIRORIORemoteQuery() { QueryType = PRIRORIOQueryType.DeploymentDetails };
                var response = PRIRORIOQueryClient.SendQuery(request);
                if (response.Suceeded)
                {
                    ADLLEnabled = true;
                    ADRS2Enabled = true;
                    ADRS6Enabled = true;
                    TidesEnabled = true;
                }
                return response.Prediction;
            }

            StringBuilder strDetail = new StringBuilder();
            try
            {
                // Assigning the field first lets the TotalTidesApp getter on the next line return
                // this instance rather than create another.
                totalTidesApp = new PRIRORIO.TotalTide.Application2Class();
                strDetail.AppendFormat("{0} Built {1} {2}", TotalTidesApp.Name, TotalTidesApp.BuildDate.ToShortDateString(), Environment.NewLine);
                TidesEnabled = true;
            }
            catch (Exception) { TidesEnabled = false; }
            try
            {
                adrs2 = new PRIRORIO.ADRS2.ApplicationClass();
                strDetail.AppendFormat("{0} Built {1} {2}", ADRS2.Name, ADRS2.BuildDate.ToShortDateString(), Environment.NewLine);
                ADRS2Enabled = true;
            }
            catch (Exception) { ADRS2Enabled = false; }
            try
            {
                adrs6 = new PRIRORIO.ADRS6.ApplicationClass();
                strDetail.AppendFormat("{0} Built {1} {2}", ADRS6.Name, ADRS6.BuildDate.ToShortDateString(), Environment.NewLine);
                ADRS6Enabled = true;
            }
            catch (Exception) { ADRS6Enabled = false; }
            try
            {
                adll = new PRIRORIO.Lights.ApplicationClass();
                // This last entry has no trailing newline, so the summary does not end with one
                // when lights are available.
                strDetail.AppendFormat("{0} Built {1}", ADLL.Name, adll.BuildDate.ToShortDateString());
                ADLLEnabled = true;
            }
            catch (Exception)
            {
                ADLLEnabled = false;
            }
            return strDetail.ToString();
        }
        /// <summary>
        /// True when at least one of the four flags is set, whether by DeploymentDetails or
        /// directly.
        /// </summary>
        public static bool PRIRORIOEnabled { get { return TidesEnabled || ADRS2Enabled || ADLLEnabled || ADRS6Enabled; } }
        /// <summary>
        /// Lazy accessor: creates the tide application only when TidesEnabled is true and none is
        /// cached. With the flag false it returns whatever is cached, which may be null.
        /// </summary>
        public static PRIRORIO.TotalTide.IApplication2 TotalTidesApp
        {
            get
            {
                if (TidesEnabled &&  totalTidesApp == null)
                    totalTidesApp = new PRIRORIO.TotalTide.Application2Class();
                return totalTidesApp;
            }
        }
        /// <summary>
        /// Same lazy rule as TotalTidesApp, for the lights application.
        /// </summary>
        public static PRIRORIO.Lights.IApplication ADLL
        {
            get
            {
                if (ADLLEnabled && adll == null)
                    adll = new PRIRORIO.Lights.ApplicationClass();
                return adll;
            }
        }
        /// <summary>
        /// Same lazy rule as TotalTidesApp, for the ADRS2 application.
        /// </summary>
        public static PRIRORIO.ADRS2.IApplication ADRS2
        {
            get
            {
                if (ADRS2Enabled && adrs2 == null)
                    adrs2 = new PRIRORIO.ADRS2.ApplicationClass();
                return adrs2;
            }
        }

        /// <summary>
        /// Same lazy rule as TotalTidesApp, for the ADRS6 application.
        /// </summary>
        public static PRIRORIO.ADRS6.IApplication ADRS6
        {
            get
            {
                if (ADRS6Enabled && adrs6 == null)
                    adrs6 = new PRIRORIO.ADRS6.ApplicationClass();
                return adrs6;
            }
        }
        /// <summary>
        /// Builds &lt;Route&gt;&lt;Waypoints&gt;&lt;Coordinates&gt;, whose text holds one "y,x"
        /// pair per waypoint with pairs joined by CRLF. Numbers are formatted with the current
        /// culture and then have commas turned into dots, so under a comma-decimal culture y 50,5
        /// and x 1,25 become "50.5,1.25".
        /// </summary>
        public static XDocument GetRouteDocument(Route route)
        {
            return new XDocument(new[]
            { 
                new XElement("Route",
                    new XElement("Waypoints",
                        new XElement("Coordinates",
                            string.Join("\r\n",route.AsGPPoints(false).Select(waypoint => string.Format("{0},{1}", waypoint.y.ToString().Replace(",", "."), waypoint.x.ToString().Replace(",", "."))))))) 
            });
        }
        /// <summary>
        /// Turns a tide-rate prediction document into a dictionary keyed "StationNumber-Time". Each
        /// Station's number is looked up in detailsDoc by XPath for its Name and Position, then
        /// every Rate entry with child elements becomes a Tide carrying Time, Rate and Direction. A
        /// null predictionsDoc gives an empty dictionary. A failure inside one station is reported,
        /// that station's remaining entries are skipped, and other stations continue.
        /// </summary>
        public static Dictionary<string, Tide> GetTidesRates(XDocument predictionsDoc, XDocument detailsDoc)
        {
            Dictionary<string, Tide> tides = new Dictionary<string, Tide>();
            try
            {
                if (predictionsDoc != null)
                {
                    var stations = predictionsDoc.Descendants("Station");
                    foreach (var station in stations)
                    {
                        try
                        {
                            string number = station.Element("StationNumber").Value;
                            string query = string.Format("//Station[StationNumber='{0}']/Name", number);
                            // XPathSelectElement returns the first match in the whole document,
                            // and a missing Name makes .Value throw, which skips this station.
                            string name = detailsDoc.XPathSelectElement(query).Value;
                            string stationQuery = string.Format("//Station[StationNumber='{0}']", number);
                            GeogPosition geogPosition = SDKHelper.GetPosition(detailsDoc.XPathSelectElement(stationQuery));
                            // Descendants returns both the outer Rate entries and the inner Rate
                            // value elements. The HasElements test keeps only the outer ones,
                            // since an inner value has no children.
                            var rates = station.Descendants("Rate");
                            foreach (var rate in rates)
                            {
                                if (rate.HasElements)
                                {
                                    Tide tide = new Tide();
                                    tide.GeogPosition = geogPosition;
                                    tide.StationName = name;
                                    tide.StationNumber = number;
                                    // The explicit XElement casts parse XML-formatted values and
                                    // throw when the child is missing or malformed.
                                    tide.Time = (DateTime)rate.Element("Time");
                                    tide.Rate = (Double)rate.Element("Rate");
                                    tide.Direction = (Double)rate.Element("Direction");
                                    // Time.ToString uses the current culture, so the key text
                                    // varies with it. A second entry with the same station and
                                    // time makes Add throw, which ends this station's loop.
                                    string key = string.Format("{0}-{1}", number, tide.Time.ToString());
                                    tides.Add(key, tide);
                                }
                            }
                        }
                        catch (Exception ex)
                        { new ExceptionHandler(ex); }
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
            return tides;
        }
        /// <summary>
        /// Same flow as GetTidesRates, but reads TideHeight entries and fills only Time and Height.
        /// </summary>
        public static Dictionary<string, Tide> GetTidesHeights(XDocument predictionsDoc, XDocument detailsDoc)
        {
            Dictionary<string, Tide> tides = new Dictionary<string, Tide>();
            try
            {
                if (predictionsDoc != null)
                {
                    var stations = predictionsDoc.Descendants("Station");
                    foreach (var station in stations)
                    {
                        try
                        {
                            string number = station.Element("StationNumber").Value;
                            string query = string.Format("//Station[StationNumber='{0}']/Name", number);
                            string name = detailsDoc.XPathSelectElement(query).Value;
                            string stationQuery = string.Format("//Station[StationNumber='{0}']", number);
                            GeogPosition geogPosition = SDKHelper.GetPosition(detailsDoc.XPathSelectElement(stationQuery));
                            var heights = station.Descendants("TideHeight");
                            foreach (var height in heights)
                            {
                                if (height.HasElements)
                                {
                                    Tide tide = new Tide();
                                    tide.GeogPosition = geogPosition;
                                    tide.StationName = name;
                                    tide.StationNumber = number;
                                    tide.Time = (DateTime)height.Element("Time");
                                    string key = string.Format("{0}-{1}", number, tide.Time.ToString());
                                    tide.Height = (Double)height.Element("Height");
                                    tides.Add(key, tide);
                                }
                            }
                        }
                        catch (Exception ex)
                        { new ExceptionHandler(ex); }
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
            return tides;
        }

        /// <summary>
        /// Builds one TideStationDetails per Station element that has children. Each is named
        /// "number: name", positioned from the station's own Position, and given its Note text or
        /// "No Details". detailsDoc is dereferenced outside any try, so it must not be null.
        /// </summary>
        public static List<TideStationDetails> GetTideStationsDetails(XDocument detailsDoc)
        {
            List<TideStationDetails> tideDetails = new List<TideStationDetails>();
            var stations = detailsDoc.Descendants("Station");
            foreach (var station in stations)
            {
                try
                {
                    if (station.HasElements)
                    {
                        string number = station.Element("StationNumber").Value;
                        string query = string.Format("//Station[StationNumber='{0}']/Name", number);
                        // The name comes from the first Station in the document with this number,
                        // while the position below comes from this element itself.
                        string name = detailsDoc.XPathSelectElement(query).Value;
                        TideStationDetails tideDetail = new TideStationDetails();
                        tideDetail.Name = string.Format("{0}: {1}", number, name);
                        tideDetail.Postion = SDKHelper.GetPosition(station);
                        tideDetail.Details = (string)station.Element("Note");
                        if (String.IsNullOrEmpty(tideDetail.Details))
                            tideDetail.Details = "No Details";
                        tideDetails.Add(tideDetail);
                    }
                }
                catch (Exception ex)
                { new ExceptionHandler(ex); }
            }
            return tideDetails;
        }

        /// <summary>
        /// Reads a "lat,lon" Position child; for example "50.1, -1.4" gives lat 50.1 and lon -1.4,
        /// parsed with the invariant culture so only a dot counts as the decimal point. Returns
        /// null when Position is absent, has fewer than two parts, or either part fails to parse;
        /// extra parts are ignored. A null element throws inside the try and also yields null.
        /// </summary>
        public static GeogPosition GetPosition(XElement element)
        {
            GeogPosition geogPosition = null;
            try
            {
                if (element.Element("Position")!=null)
                {
                    string[] latLon = element.Element("Position").Value.Split(",".ToCharArray());
                    if (latLon.Length >= 2)
                    {
                        double lat, lng;
                        if (double.TryParse(latLon[0], System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out lat) &&
                            double.TryParse(latLon[1], System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out lng))
                            geogPosition = new GeogPosition(lat, lng, true);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return geogPosition;
        }


        /// <summary>
        /// Builds one entry per RS2Station that has children. Name comes from its Type attribute;
        /// Details comes from the Racon child fields, then the Details name, geographic area and
        /// correction line. A station without a Details element throws on HasElements and is
        /// reported and skipped.
        /// </summary>
        public static List<ADRS2StationDetails> GetADRS2StationDetails(XDocument detailsDoc)
        {
            List<ADRS2StationDetails> rs2Details = new List<ADRS2StationDetails>();
            if (detailsDoc != null)
            {
                var stations = detailsDoc.Descendants("RS2Station");
                foreach (var station in stations)
                {
                    try
                    {
                        if (station.HasElements)
                        {
                            ADRS2StationDetails adrs2StationDetail = new ADRS2StationDetails();
                            StringBuilder strDeails = new StringBuilder();
                            adrs2StationDetail.Name = (string)station.Attribute("Type");
                            var racon = station.Element("Racon");
                            if (racon != null && racon.HasElements)
                            {
                                // DescendantNodes walks every level, so a nested element gets its
                                // own line and also appears inside its parent's Value text. Text
                                // nodes are skipped by the XElement test.
                                var raconNodes = racon.DescendantNodes();
                                foreach (var node in raconNodes)
                                {
                                    if (node is XElement)
                                    {
                                        var element = (XElement)node;
                                        strDeails.AppendFormat("{0} : {1} {2}", element.Name, element.Value, Environment.NewLine);
                                    }
                                }
                            }
                            var details = station.Element("Details");
                            if (details.HasElements)
                            {
                                adrs2StationDetail.Postion = SDKHelper.GetPosition(details);
                                // Address keeps the whole RS2StationAddress element serialized as
                                // XML, tags included, not just its text.
                                adrs2StationDetail.Address = details.Element("RS2StationAddress").ToString();
                                strDeails.AppendLine(details.Element("Name").Value);
                                strDeails.AppendLine(details.Element("GeographicArea").Value);
                                strDeails.AppendLine(string.Format("Corrected to: {0}", details.Element("CorrectedTo").Value));
                            }
                            adrs2StationDetail.Details = strDeails.ToString();
                            rs2Details.Add(adrs2StationDetail);
                        }
                    }
                    catch (Exception ex)
                    { new ExceptionHandler(ex); }
                }
            }
            return rs2Details;
        }

        /// <summary>
        /// Builds one entry per RS6Station that has children: Name, Position, the serialized
        /// RS6StationAddress element, a comma list of MarineService names and a correction line. A
        /// missing RS6StationAddress or CorrectedTo throws, and that station is skipped.
        /// </summary>
        public static List<ADRS6StationDetails> GetADRS6StationDetails(XDocument detailsDoc)
        {
            List<ADRS6StationDetails> adrs6Details = new List<ADRS6StationDetails>();
            if (detailsDoc != null)
            {
                var stations = detailsDoc.Descendants("RS6Station");
                foreach (var station in stations)
                {
                    try
                    {
                        if (station.HasElements)
                        {
                            ADRS6StationDetails adrs6StationDetail = new ADRS6StationDetails();
                            StringBuilder strDeails = new StringBuilder();
                            adrs6StationDetail.Name = (string)station.Element("Name");
                            adrs6StationDetail.Postion = SDKHelper.GetPosition(station);
                            adrs6StationDetail.Address = station.Element("RS6StationAddress").ToString();
                            var marineServices = station.Descendants("MarineService").ToList();
                            if (marineServices.Count() > 0)
                                strDeails.Append("Marine Services: ");
                            // The counter puts a comma after every name except the last: three
                            // services A, B and C give "Marine Services: A,B,C".
                            int i = 0;
                            foreach (var marineService in marineServices)
                            {
                                i++;
                                if (i < marineServices.Count)
                                    strDeails.AppendFormat("{0},", marineService.Element("Name").Value);
                                else
                                    strDeails.AppendFormat("{0}", marineService.Element("Name").Value);
                            }
                            // Ends the services line. With no services this adds only a blank line
                            // before the correction line.
                            strDeails.AppendLine(String.Empty);
                            strDeails.AppendLine(string.Format("Corrected to: {0}", station.Element("CorrectedTo").Value));
                            adrs6StationDetail.Details = strDeails.ToString();
                            adrs6Details.Add(adrs6StationDetail);
                        }
                    }
                    catch (Exception ex)
                    { new ExceptionHandler(ex); }
                }
            }
            return adrs6Details;
        }
        /// <summary>
        /// Builds one entry per Light that has children. Name comes from Number; Details holds
        /// "Range : value m", each Sequence text on its own line, and the correction line. A
        /// missing Range or CorrectedTo throws, and that light is skipped.
        /// </summary>
        public static List<LightDetails> GetLightDetails(XDocument detailsDoc)
        {
            List<LightDetails> lightDetails = new List<LightDetails>();
            if (detailsDoc != null)
            {
                var lights = detailsDoc.Descendants("Light");
                foreach (var light in lights)
                {
                    try
                    {
                        if (light.HasElements)
                        {
                            LightDetails lightDetail = new LightDetails();
                            StringBuilder strDeails = new StringBuilder();
                            lightDetail.Name = (string)light.Element("Number");
                            lightDetail.Postion = SDKHelper.GetPosition(light);
                            strDeails.AppendFormat("Range : {0} {1} {2}", light.Element("Range").Value, "m", Environment.NewLine);
                            var sequences = light.Descendants("Sequence");
                            foreach (var sequence in sequences)
                            {
                                strDeails.AppendLine(sequence.Value);
                            }
                            strDeails.AppendLine(string.Format("Corrected to: {0}", light.Element("CorrectedTo").Value));
                            lightDetail.Details = strDeails.ToString();
                            lightDetails.Add(lightDetail);
                        }
                    }
                    catch (Exception ex)
                    { new ExceptionHandler(ex); }
                }
            }
            return lightDetails;

        }

        /// <summary>
        /// Asks the tide application to show properties for one station, passing an XML query
        /// holding the number and the window handle as Int32. There is no try block, so failures,
        /// including a null TotalTidesApp, reach the caller.
        /// </summary>
        public static void ShowTideStations(IntPtr hwnd, string stationNumber)
        {
            string queryText = string.Format("<TideStations><StationNumber>{0}</StationNumber></TideStations> ", stationNumber);
            TotalTidesApp.ShowProperties(queryText, (System.Int32)hwnd);
        }
        /// <summary>
        /// Same pattern for a light number, but failures go to ExceptionHandler.
        /// </summary>
        public static void ShowLights(IntPtr hwnd, string stationNumber)
        {
            try
            {
                string queryText = string.Format("<LightNumbers><Number>{0}</Number></LightNumbers> ", stationNumber);
                ADLL.ShowProperties(queryText, (Int32)hwnd);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
        /// <summary>
        /// Passes the address string unchanged to the ADRS6 application; failures go to
        /// ExceptionHandler.
        /// </summary>
        public static void ShowADRS6(IntPtr hwnd, string address)
        {
            try
            {
                ADRS6.ShowProperties(address, (Int32)hwnd);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public static void ShowADRS2(IntPtr hwnd, string address)
        {
            try
            {
                ADRS2.ShowProperties(address, (Int32)hwnd);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
    /// <summary>
    /// The four detail classes share the IStationDetails shape. Postion is null when the source had
    /// no parsable Position, and GetTideStationsDetails never sets Address.
    /// </summary>
    public class TideStationDetails : IStationDetails
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public GeogPosition Postion { get; set; }
        public string Details { get; set; }
    }
    public class ADRS2StationDetails : IStationDetails
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public GeogPosition Postion { get; set; }
        public string Details { get; set; }
    }
    public class ADRS6StationDetails : IStationDetails
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public GeogPosition Postion { get; set; }
        public string Details { get; set; }
    }
    /// <summary>
    /// GetLightDetails leaves Address unset, so it stays null.
    /// </summary>
    public class LightDetails : IStationDetails
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public GeogPosition Postion { get; set; }
        public string Details { get; set; }
    }
}
