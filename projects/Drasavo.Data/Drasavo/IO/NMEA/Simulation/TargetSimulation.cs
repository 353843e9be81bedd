/*
 * Models a simulated vessel or aid to navigation from a position, course, speed and depth. It
 * renders these as NMEA sentences (GNS, RMC, VTG, heading, VHW, DBT, TTM) and as encoded AIS
 * payloads, each built afresh from the current properties on every read. The object serves as its
 * own fix and vector, so the two-party CPA/TCPA math can compare it with any other target.
 * GetTTMMessageFrom copies stored CPA/TCPA values into its sentence and caches the result.
 * SimulatedArpaTarget is a property holder with a counter-based ID, and SimulateNRXSentence only
 * holds settings with defaults for an NRX sentence.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using NMEA;
using System;
using System.Threading.Tasks;

namespace Drasavo.IO.NMEA.Simulation
{
    public class TargetSimulation : IVesselVector, IFix, ISensorReading, ITarget
    {
        /// <summary>
        /// Degrees-to-radians factor used by the CPA/TCPA vector math; 90 degrees times RAD gives
        /// pi/2.
        /// </summary>
        private const double RAD = Math.PI / 180.0;

        /// <summary>
        /// Course, speed and depth default to zero, so a target built from just an MMSI and a
        /// position sits still. AISType is not a parameter and starts at Type01.
        /// </summary>
        public TargetSimulation(int mmsi, double latitude, double longitude, double cog = 0.0, double sog = 0.0, double depth = 0.0, bool priority=false)
        {
            MMSI = mmsi;
            GeogPosition = new GeogPosition(latitude, longitude, true);
            COG = cog;
            SOG = sog;
            Depth = depth;
            Priority = priority;
        }
        public System.Threading.Tasks.Task Task
        {
            get;
            set;
        }

        public int MMSI
        {
            get;
            set;
        }

        public double COG
        {
            get;
            set;
        }

        public double SOG
        {
            get;
            set;
        }

        public AIS.AISMsgType AISType
        {
            get;
            set;
        } = AIS.AISMsgType.Type01;

        /// <summary>
        /// TCPA and CPA are stored values that GetTTMMessageFrom copies into its sentence; GetCPA
        /// and GetTCPA compute values but never assign these properties.
        /// </summary>
        public double TCPA
        {
            get;
            set;
        }
        public double CPA
        {
            get;
            set;
        }

        /// <summary>
        /// DBTMessage treats Depth as metres.
        /// </summary>
        public double Depth
        {
            get;
            set;
        }
        
        /// <summary>
        /// When not null, NavigationalStatus replaces the final RMC field; GNS always sends S.
        /// </summary>
        public string NavigationalStatus
        {
            get;
            set;
        }

        public bool Priority
        {
            get;
            set;
        }

        /// <summary>
        /// Read only on the non-Type21 branch of AISMessage.
        /// </summary>
        public int RepeatIndicator
        {
            get;
            set;
        }

        /// <summary>
        /// Encodes a fresh AIS payload on every read from the current properties. Type21 produces
        /// an aid-to-navigation report, and every other type produces a position report carrying
        /// the RepeatIndicator property.
        /// </summary>
        public string AISMessage
        {
            get
            {
                AISMsg msg = new AISMsg();
                string strMsg = "";
                if (AISType == AIS.AISMsgType.Type21)
                {
                    int tStatus = (int)AtoNStatus;
                    // The alarm flag raises the numeric status by one, so a status whose enum
                    // value is 2 is sent as 3 when IsAlarm is set.
                    if (IsAlarm) tStatus = tStatus + 1;
                    AidToNavigatonReport atonReport = AidToNavigatonReport(tStatus);
                    atonReport.IsVirtual = IsVirtual;
                    // Forces the repeat indicator to 1 after the factory has set it to 0; this
                    // works because the object initializer has already run.
                    if (IsSynthetuc)
                        atonReport.RepeatIndicator = 1;
                    strMsg = msg.Encode(atonReport.Data);
                }
                else
                {
                    strMsg = msg.Encode(CommonNavigationalBlock(AISType, RepeatIndicator).Data);
                }
                return strMsg;
            }
        }

        /// <summary>
        /// Builds the position report on a 20-byte buffer. Heading is COG truncated toward zero, so
        /// a COG of 123.7 is reported as heading 123.
        /// </summary>
        private CommonNavigationalBlock CommonNavigationalBlock(AISMsgType aISMsgType, int repeatIndicator = 0)
        {
            return new CommonNavigationalBlock(new byte[20])
            {
                RepeatIndicator = repeatIndicator,
                AISMsgType = aISMsgType,
                MMSI = this.MMSI,
                Latitude = this.GeogPosition.Latitude,
                Longitude = this.GeogPosition.Longitude,
                SpeedOverGround = this.SOG,
                COG = this.COG,
                HeadingTrue = (int)this.COG,
            };
        }
        /// <summary>
        /// Builds the AtoN report on a 45-byte buffer with repeat indicator 0; the caller adjusts
        /// IsVirtual and the repeat indicator afterwards.
        /// </summary>
        private AidToNavigatonReport AidToNavigatonReport(int atonStatus)
        {
            return new AidToNavigatonReport(new byte[45])
            {
                RepeatIndicator =0,
                AISMsgType = AIS.AISMsgType.Type21,
                MMSI = this.MMSI,
                Longitude = this.GeogPosition.Longitude,
                Latitude = this.GeogPosition.Latitude,
                AtoNStatus = atonStatus
            };

        }

        /// <summary>
        /// Builds a GNS sentence stamped with the current UTC time. Latitude and longitude are
        /// passed as absolute values with a hemisphere letter, so a latitude of -33.5 becomes 33.5
        /// and "S".
        /// </summary>
        public string GNSMessage
        {
            get
            {
                return NMEAParser.BuildSentence(TalkerIdentifiers.GN, SentenceIdentifiers.GNS,
                DateTime.UtcNow,
                Math.Abs(GeogPosition.Latitude),
                (GeogPosition.Latitude < 0.0) ? "S" : "N",
                Math.Abs(GeogPosition.Longitude),
                (GeogPosition.Longitude < 0.0) ? "W" : "E",
                "A",
                null,
                null,
                null, // altitude above sea level
                null, // Geoid seperation
                null, // age of diff data,
                null, // correction reference,
                "S" // navigation status S Safe C Caution U Unsafe V Navigational Status not valid
                );
            }
        }


        /// <summary>
        /// Assembles the RMC sentence by hand instead of through NMEAParser.BuildSentence, then
        /// appends the checksum through NmeaHelper. The talker here is GP, unlike the GN, HE, II
        /// and DE talkers used by the other sentences.
        /// </summary>
        public string GetRMCMessage()
        {
//Recommended Minimum data
//RMC,125709.71,A,5011.176,N,11939.483,W,0.0,240.9,021117,18.6,E,A
//RMC
//(Time):125709.71
//(Data Validity):A = OK, V = warning
//(Latitude):5011.176
//(N / S Indicator): N = North, S = South
//(Longitude):1193948,E = East, W= West
//(Speed Over Ground in Knots):01.3
//(True Course Made Good, in degrees):022.4
//(Date of fix):021117 2 November 2017
//(Magnetic Variation in degrees):18.6
//(E/W of magnetic variation):W 
//Mode A = Autonomous, D = Differential, E=Estimated, N = Not valid

            string msg = string.Empty;
            // Fix time is UTC with hundredths, e.g. 12:57:09.71 gives 125709.71.
            string fixTime = String.Format("{0:HHmmss.ff}", DateTime.UtcNow);

            //fixtime
            //data validity
            string validity = "A";

            //latitude
            string latitude = GeogPosition.LatitudeAs61162Format;


            //NSIndicator
            string NSIndicator = string.Empty;
            // Hemisphere letters come from the IsNorth and IsEast flags of GeogPosition; the
            // position strings are used exactly as GeogPosition formats them.
            if (GeogPosition.IsNorth)
                NSIndicator = "N";
            else
                NSIndicator = "S";

            //longitude
            string longitude = GeogPosition.LongitudeAs61162Format;

            //East/West Indicator
            string EWIndicator = string.Empty;
            if (GeogPosition.IsEast)
                EWIndicator = "E";
            else
                EWIndicator = "W";


            //Speed over ground (Nm)
            double SOGNm = SOG;
            // Invariant culture keeps the decimal point a dot on any locale. The "0.#" pattern
            // keeps at most one decimal, so 12.34 gives "12.3" and 0 gives "0".
            string strSOGNm = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}", SOGNm);

      
            //Course over ground
            double COGNm = COG;
            string strCOGNm = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}", COGNm);

            //PosDate
            string strDate = String.Format("{0:ddMMyy}", DateTime.UtcNow.Date);


            //MagVariation 
            double magVar = 0;
            // East or West of magnetic variation
            string strVar = "W";

            //Mode
            string strMode = "A";
            // Mode and NavigationalStatus override the defaults A and S only when not null; an
            // empty string is passed through as an empty field.
            if (Mode != null)
                strMode = Mode;

            string strNavStatus = "S";
            if (NavigationalStatus != null)
                strNavStatus = NavigationalStatus;
            // Thirteen fields follow the sentence name: fix time, validity, lat, N/S, lon, E/W,
            // speed, course, date, variation, its E/W, mode and navigational status. Magnetic
            // variation is always sent as 0 W.
            msg = String.Format("$GPRMC,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", fixTime, validity,
                latitude, NSIndicator, longitude, EWIndicator, strSOGNm, strCOGNm,
                strDate, magVar, strVar, strMode, strNavStatus);

            // AddChecksum receives the sentence starting at '$'; the NmeaHelper is created with a
            // null argument only for this call.
            NmeaHelper nh = new NmeaHelper(null);
            msg = nh.AddChecksum(msg);
            return msg;
        }


        public string VTGMessage
        {
            get
            {
                // VTG carries COG as true track and SOG in knots; the magnetic track and km/h
                // fields are fixed at 0.0.
                return NMEAParser.BuildSentence(TalkerIdentifiers.GN, SentenceIdentifiers.VTG,
                this.COG, "T",
                0.0, "T",
                this.SOG, "nk/h",//Knots The unit is hardcoded so that when other units become available we don't have to rewrite the parsing modules,
                0.0, "Km/h",
                "A");//A= Autonomos D= Differential, E= ?
            }
        }

        public string TTMMessage
        {
            get;
            set;
        }
        public string THSMessage
        {
            get
            {
                // Heading is sent with the HDT identifier and taken from COG, so the simulated
                // heading always equals the course.
                return NMEAParser.BuildSentence(TalkerIdentifiers.HE, SentenceIdentifiers.HDT,
                this.COG,
                        "A");
            }
        }

        /// <summary>
        /// Herading changed to match COG of SA402b to help us test AIS
        /// </summary>
        public string VHWMessage
        {
            // Both heading fields repeat COG. The km/h figure is SOG times 1.852, so 10 knots
            // gives 18.52.
            get
            {
                return NMEAParser.BuildSentence(TalkerIdentifiers.II, SentenceIdentifiers.VHW,
                    this.COG,
                    "True",
                    this.COG,
                    "True",
                    this.SOG,
                    "Knots",
                    this.SOG * 1.852,
                    "Km");
            }
        }

        /// <summary>
        /// Should have been created in corelation with the Sounder but here we provide our own computed depth
        ///</summary>
        public string DBTMessage
        {
            get
            {
                // Feet are Depth times 3.28084, so 10 m gives 32.8084 ft; the last pair is left
                // null.
                return NMEAParser.BuildSentence(TalkerIdentifiers.DE, SentenceIdentifiers.DBT,
                    (Depth * 3.28084),
                    "ft",
                    this.Depth,
                    "m",
                    null,
                    null);
            }
        }
        #region IStateSentence members
        public string ID
        {
            get
            {
                // The identity is the MMSI as decimal text, e.g. 123456789 gives "123456789".
                return MMSI.ToString();
            }

        }
        #endregion
        #region IPollingStateDevice members
        public IFix Fix
        {
            get
            {
                // Fix and Vector return the object itself, which lets GetCPA and GetTCPA treat it
                // like any other ITarget. Changing GeogPosition, COG or SOG therefore changes what
                // those methods see.
                return this;
            }
        }
        public IVesselVector Vector
        {
            get
            {
                return this;
            }
        }

        public string Name
        {
            get;
            set;
        }

        #endregion

        #region IFix Members
        public GeogPosition GeogPosition
        {
            get;
            set;
        }
        public DateTime TimeStamp
        {
            get;
            set;
        }
        public string FixSource
        {
            get;
            set;

        }

        public string RecieverStatus
        {
            get;
            set;
        }
        public string FixQuality
        {

            get;
            set;

        }
        public TrafficLight TrafficLight
        {
            get;
            set;
        }
        #endregion

        #region IVesselVector Members

        public double Course
        {
            get
            {
                return COG;
            }
            set
            {
                COG = value;
            }
        }

        public string CourseType
        {
            get;
            set;
        }

        public double Speed
        {
            get
            {
                return SOG;
            }
            set
            {
                SOG = value;
            }

        }

        public string SpeedType
        {
            get;
            set;
        }

        public string CourseFormatted
        {
            // CourseFormatted and GetShiftedPosition both throw NotSupportedException, so callers
            // must not use them on a simulated target.
            get
            {
                throw new NotSupportedException();
            }
        }

        #endregion
        #region IGeoReference Members

        public GeogPosition GetShiftedPosition(double heading, double offsetX, double offsetY)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            // Returns Name, which is null until assigned.
            return this.Name;
        }
        #endregion

        /// <summary>
        /// Builds a TTM sentence describing this target as seen from ov. Distance is by great
        /// circle and bearing by rhumb line, both from ov's position to this one, with this
        /// target's speed and course. CPA and TCPA are copied from the properties and are not
        /// recomputed here, so a caller wanting current values sets them first. The result is also
        /// stored in TTMMessage.
        /// </summary>
        public string GetTTMMessageFrom(int n, TargetSimulation ov)
        {
            //$RATTM,19,3.37,92.4,T,22.2,128.3,T,3.4,2.7,N,05555.32,XTC,,,L,AUTO*0A
            string msg = "";

            object[] data = new object[] {
                n,
                ov.GeogPosition.GCDistTo(GeogPosition),
                ov.GeogPosition.RLCourseTo(GeogPosition),
                "True",
                Speed,
                COG,
                "True",
                CPA,// cpa
	            TCPA, // tcpa

                "Knots",
                MMSI, // target name
                "Tracking", // target status
                "",
                DateTime.UtcNow , // time
                "Automatic" };

            msg = NMEAParser.BuildSentence(TalkerIdentifiers.RA, SentenceIdentifiers.TTM, data);

            TTMMessage = msg;
            return msg;


        }

        public double GetCPA(ITarget target)
        {
            // Measures against the given target, with this simulation as the second party.
            return GetCPA(target, this);
        }

        public double GetTCPA(ITarget target)
        {
            // Multiplies the two-party result by 60, so 0.1 becomes 6. This converts hours to
            // minutes when speeds are in knots, because the north offset is measured in minutes of
            // latitude.
            return GetTCPA(target, this) * 60;
        }

        /// <summary>
        /// The time to closest point of approach
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public double GetTCPA(ITarget t1, ITarget t2)
        {
            // Returns 0 when either target or its Fix is null, when the relative velocity is
            // nearly zero, or when anything inside throws. A result of 0 therefore covers both an
            // approach happening now and an undefined time.
            double n = 0;
            double x = 0;
            
            double v = 0;

            if (!((t1 == null || t1.Fix == null || t2 == null || t2.Fix == null)))
            {
                try
                {

                    // Velocity vectors are (east, north) = (sin, cos) of the course times speed,
                    // so course 90 at 10 gives (10, 0) and course 180 at 10 gives (0, -10).
                    n = Math.Cos(t1.Vector.Course * RAD) * t1.Vector.Speed;
                    x = Math.Sin(t1.Vector.Course * RAD) * t1.Vector.Speed;
                    GPoint sv1 = new GPoint(x, n);
                    n = Math.Cos(t2.Vector.Course * RAD) * t2.Vector.Speed;
                    x = Math.Sin(t2.Vector.Course * RAD) * t2.Vector.Speed;
                    GPoint sv2 = new GPoint(x, n);
                    // This is the relative velocity of t1 with respect to t2, and its squared
                    // length v becomes the denominator below. Below 1e-8 the two move almost
                    // identically, and the time is reported as 0.
                    GPoint svr = sv1 - sv2;
                    v = (svr.x * svr.x) + (svr.y * svr.y);
                    if (v < 0.00000001)
                    {
                        return 0;
                    }
                    else
                    {
                        // The longitude difference is wrapped into -180..180 so that targets on
                        // either side of the antimeridian count as close. For example, 170 minus
                        // -175 is 345, which becomes -15.
                        double olon = t1.Fix.GeogPosition.Longitude - t2.Fix.GeogPosition.Longitude;
                        if (olon > 180)
                        {
                            olon -= 360;
                        }
                        else if (olon < -180)
                        {
                            olon += 360;
                        }
                        // The east offset is the great-circle distance at t1's latitude across
                        // olon degrees of longitude, carrying the sign of olon.
                        x = t1.Fix.GeogPosition.GCDistTo(new GeogPosition(t1.Fix.GeogPosition.Latitude, t1.Fix.GeogPosition.Longitude + olon, true));
                        if (olon < 0)
                        {
                            x *= -1;
                        }
                        // The north offset is the latitude difference in minutes, e.g. 1/60 degree
                        // gives 1.
                        n = (t1.Fix.GeogPosition.Latitude - t2.Fix.GeogPosition.Latitude) * 60;
                        GPoint S = new GPoint(x, n);
                        // The time of closest approach is -(S·svr)/|svr|², and a negative result
                        // means the closest point is already past. Example: t1 sits one minute of
                        // latitude north of a stationary t2 and heads 180 at 10, giving S = (0,
                        // 1), svr = (0, -10), v = 100 and a result of 0.1.
                        v = (-1) * (S.x * svr.x + S.y * svr.y) / v;
                        return v;
                    }
                }
                catch
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// The closest distance of approach
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public double GetCPA(ITarget t1, ITarget t2)
        {
            // Projects each target along its rhumb-line course for a distance of t times its
            // speed, then returns the great-circle distance between the two projected positions.
            // In the TCPA example both end at t2's position, giving 0. On null input or any
            // exception the result is 0.
            double n = 0;
            if (!((t1 == null || t1.Fix == null || t2 == null || t2.Fix == null)))
            {
                try
                {
                    double t = GetTCPA(t1, t2);
                    GeogPosition gp1 = t1.Fix.GeogPosition.RLDestination(t1.Vector.Course, t * t1.Vector.Speed);
                    GeogPosition gp2 = t2.Fix.GeogPosition.RLDestination(t2.Vector.Course, t * t2.Vector.Speed);
                    n = gp1.GCDistTo(gp2);
                }
                catch
                {
                }
            }

            return n;
        }

        /// <summary>
        /// Within this class, IsVirtual, IsAlarm, AtoNStatus and IsSynthetuc are read only by the
        /// Type21 branch of AISMessage.
        /// </summary>
        public bool IsVirtual
        {
            get;
            set;
        }

            
        /// <summary>
        /// When not null, Mode replaces the RMC mode field.
        /// </summary>
        public string Mode
        {
            get;
            set;
        }

        public bool IsAlarm
        {
            get;
            set;
        }

        public AtoNStatus AtoNStatus
        {
            get;
            set;
        }


        public bool OffPosition
        {
            get;
            set;
        }

        public bool IsSynthetuc
        {
            get;
            set;
        }

        public bool IsDynamicSimulation
        { 
            get; 
            set; 
        }
    }
    public class SimulatedArpaTarget
    {
        /// <summary>
        /// A static counter shared by all instances, so IDs are assigned in creation order starting
        /// at "1".
        /// </summary>
        private static int simCount = 0;

        public SimulatedArpaTarget()
        {
            Fix = new Fix();
            Vector = new VesselVector();
            ID = Convert.ToString(simCount = simCount + 1);
        }

        #region ITarget Members
        public bool IsLost { set; get; }
        public bool IsAis { set; get; }
        public bool IsAcquisition { set; get; }
        public object Data { get; set; }
        public bool IsSelected { set; get; }
        public bool IsDangerous { set; get; }
        public double Range { set; get; }
        public double Bearing { set; get; }
        public string ID { get; set; }
        public string Name { set; get; }
        public IFix Fix { set; get; }
        public IVesselVector Vector { set; get; }
        public string BearingType { set; get; }     // Compass Heading or Source Magnetic
        public string BearingFormatted
        {
            get
            {
                // Formats three integer digits and one decimal, e.g. Bearing 45.2 with BearingType
                // "T" gives "045.2°T".
                return string.Format("{0:000.0}°{1}", Bearing, BearingType);
            }
        }
        public string AcquisitionType { set; get; }     // Manual or Automatic
        private UnitType UnitType { set; get; }
        public string RangeFormated
        {
            get
            {
                // Formats Range with two integer and two decimal digits and a fixed kn suffix,
                // e.g. 3.456 gives "03.46 kn".
                return string.Format("{0:00.00} {1}", Range, "kn");
            }
        }
        public string CPAFormated
        {
            get
            {
                return string.Format("{0:00.00} {1}", Range, "kn");

            }
        }
        public string SpeedFormated
        {
            get
            {
                return string.Format("{0:00.00} {1}", Range, "kn");
            }
        }

        #endregion
    }

    //$CRNRX,30,29,0,84,AIS 2,128,9,*71
    //$CRNRX,30,1,1,69,0,0000,1731,9,A*65
    //$CRNRX,30,1,1,69,0,0000,2031,9,A*6A

    public class SimulateNRXSentence
    {
        /// <summary>
        /// $CRNRX,
        /// ###,
        /// ##,
        /// #,
        /// 84,
        /// AIS 2,
        /// ####,
        /// ##,
        /// *71
        /// </summary>
         public SimulateNRXSentence()
        {
            // Defaults are talker CR, zero counters and frequency, message code IE69 and status A.
            // The character totals, Msg and NMEA keep their type defaults until set.
            TalkerID = "CR";
            NumberOfSentences = 0;
            SentenceNumber = 0;
            SequntialID = 0;
            MessageCode = "IE69";
            Frequency = 0;
            Status = "A";
        }

        public string TalkerID { get; set; }

        public int NumberOfSentences { get; set; }
        public int SentenceNumber { get; set; }
        public int SequntialID { get; set; }
        public string MessageCode { get; set; }
        public int Frequency { get; set; }
        public int TotalNumberOfCharachters { get; set; }
        public int TotalNumberOfBadCharachters { get; set; }
        public int headerSentenceLength = 30;
        public int normalSentenceLength = 45;
        public string Status { get; set; }
        public string Msg { get; set; }

        public string NMEA { get; set; }
    }
}
