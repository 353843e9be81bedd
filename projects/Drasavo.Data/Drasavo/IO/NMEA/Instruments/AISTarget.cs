/*
 * Holds the latest state of one AIS target and derives navigation figures from it. Position lives
 * in Fix and course and speed in Vector, both created in the constructor; COG, SOG, GeogPosition
 * and LastUpdate read and write through them. DR projects the last fix forward for the time
 * elapsed since it, and CPA, TCPA, intercept course, range and bearing all work from that
 * projected position. CPA, TCPA and InterceptCourse compare against own ship from the static
 * InstrumentPanel, while GetRange and GetBearing use the IFixHandler given to the constructor.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.Spatial;
using System;
using System.Runtime.CompilerServices;

namespace Drasavo.IO.NMEA.Instruments
{
   public class AISTarget : IAISTarget
   {
      #region construction

      /// <summary>
      /// getFix may be null, in which case GetRange and GetBearing keep returning their cached
      /// values, 0 at first.
      /// </summary>
      public AISTarget(string strClass, IFixHandler getFix = null)
      {
         this.Fix = new Fix();
         this.Vector = new VesselVector();

         IsAis = true;
         Class = strClass;
         GetFix = getFix;
         IsSleeping = true;
      }

      #endregion construction

      #region imp ITarget

      /// <summary>
      /// Dead-reckoned position, recomputed on every read because it uses the current UTC time: the
      /// fix is moved along COG by SOG times the hours since Fix.TimeStamp, so 12 kn with 30
      /// minutes elapsed moves it 12 × 0.5 = 6 NM. With SOG above 102.2 the unmoved fix is
      /// returned, and with no fix the result is null.
      /// </summary>
      public GeogPosition DR
      {
         get
         {
            if (this.Fix.GeogPosition != null)
            {
               TimeSpan elapsed = DateTime.UtcNow - this.Fix.TimeStamp;

               // only run DR calcs if not un-available signal 102.3 see ITU 1371-1
               if (this.SOG <= 102.2)
               {
                  // Distance = Speed * Time
                  double distance = this.SOG * elapsed.TotalHours;
                  return this.Fix.GeogPosition.RLDestination(this.COG, distance);
               }
               return this.Fix.GeogPosition;
            }

            return null;
         }
      }

      #endregion imp ITarget

      #region imp ITrackedTarget

      /// <summary>
      /// Returns the time to closest approach in hours from TCPA = −(s · v) / |v|². Here v is t1's
      /// velocity minus t2's, and s is t1's position relative to t2 in nautical miles on a flat
      /// east/north plane. A negative result means the closest point has passed. Missing targets or
      /// fixes, near-equal velocities and any exception all give 0.
      /// </summary>
      public double CalculateTCPA(ITarget t1, ITarget t2)
      {
         double result = 0;
         if (t1 != null && t1.Fix?.GeogPosition != null)
         {
            if (t2 != null && t2.Fix?.GeogPosition != null)
            {
               try
               {
                  // The factor is π/180, turning course degrees into radians; cosine gives the
                  // north and sine the east part of speed in knots, stored as GPoint(x = east, y =
                  // north).
                  double lat = Math.Cos(t1.Vector.Course * 0.0174532925202778) * t1.Vector.Speed;
                  double lon = Math.Sin(t1.Vector.Course * 0.0174532925202778) * t1.Vector.Speed;
                  GPoint v1 = new GPoint(lon, lat);
                  lat = Math.Cos(t2.Vector.Course * 0.0174532925202778) * t2.Vector.Speed;
                  lon = Math.Sin(t2.Vector.Course * 0.0174532925202778) * t2.Vector.Speed;
                  GPoint v2 = new GPoint(lon, lat);
                  GPoint rv = v1 - v2;

                  double rSq = (rv.x * rv.x) + (rv.y * rv.y);
                  // A relative speed squared below 1e-08 means the two move almost alike, and
                  // dividing by it would blow up, so 0 is returned.
                  if (rSq < 1e-08)
                     return 0;

                  //deal with dateline and the continual shortest distance
                  double g1 = t1.Fix.GeogPosition.Longitude - t2.Fix.GeogPosition.Longitude;
                  // Wraps the longitude difference into −180..180 so the shorter way round is
                  // used: 179 minus −179 gives 358, which becomes −2.
                  if (g1 > 180)
                     g1 -= 360;
                  else if (g1 < -180)
                     g1 += 360;
                  // East-west separation is the great-circle distance along t1's latitude for the
                  // wrapped difference, signed like g1. North-south separation is the latitude
                  // difference times 60, one degree of latitude being 60 nautical miles.
                  lon = t1.Fix.GeogPosition.GCDistTo(new GeogPosition(t1.Fix.GeogPosition.Latitude, t1.Fix.GeogPosition.Longitude + g1));
                  if (g1 < 0)
                     lon = -lon;
                  lat = (t1.Fix.GeogPosition.Latitude - t2.Fix.GeogPosition.Latitude) * 60;
                  GPoint s1 = new GPoint(lon, lat);
                  result = (-1 * (s1.x * rv.x + s1.y * rv.y) / rSq);
               }
               catch { }
            }
         }
         return result;
      }

      /// <summary>
      /// Moves each target along its rhumb line by its speed times the TCPA hours, then returns the
      /// great-circle distance between the two points. A negative TCPA projects them backwards, and
      /// a TCPA of 0 gives the current separation. Missing data or an exception gives 0.
      /// </summary>
      public double CalculateCPA(ITarget t1, ITarget t2)
      {
         double result = 0;
         if (t1 != null && t1.Fix?.GeogPosition != null)
         {
            if (t2 != null && t2.Fix?.GeogPosition != null)
            {
               try
               {
                  double tcpa = CalculateTCPA(t1, t2);

                  GeogPosition gpt1 = t1.Fix.GeogPosition.RLDestination(t1.Vector.Course, tcpa * t1.Vector.Speed);
                  GeogPosition gpt2 = t2.Fix.GeogPosition.RLDestination(t2.Vector.Course, tcpa * t2.Vector.Speed);

                  result = gpt1.GCDistTo(gpt2);
               }
               catch { }
            }
         }
         return result;
      }

      public IFixHandler GetFix { get; private set; }

      public string ID
      {
         get { return MMSI.ToString(); }
      }

      public IFix Fix { get; private set; }

      public IVesselVector Vector { get; private set; }

      public double ROT { get; set; }

      public string ROTFormatted
      {
         get { return string.Format("{0:000.0} {1}", this.ROT, this.BearingType); }
      }

      /// <summary>
      /// This is the timestamp DR measures elapsed time from, so setting it shifts the
      /// dead-reckoned position.
      /// </summary>
      public DateTime LastUpdate
      {
         get { return this.Fix.TimeStamp; }
         set { this.Fix.TimeStamp = value; }
      }

      public object Data { get; set; }

      public int Altitude { get; set; }

      public int A { get; set; }

      public int B { get; set; }

      public int C { get; set; }

      public int D { get; set; }

      public string strClass;

      /// <summary>
      /// MMSIs 970000000 to 970999999 report "Locating Device" whatever class is stored; the same
      /// range drives IsSart.
      /// </summary>
      public string Class
      {
         get
         {
            if (this.MMSI >= 970000000 && this.MMSI <= 970999999)
               return "Locating Device";
            else
               return strClass;
         }
         set { strClass = value; }
      }

      public string CallSign { get; set; }

      public string SafetyMessage
      {
         get { return safetyMessage; }
         // Any change of text, compared ordinally so case counts, marks the message unread.
         // Setting the same text again leaves the status alone, so MarkAsRead holds until new text
         // arrives.
         set
         {
            if (!String.Equals(value, safetyMessage, StringComparison.Ordinal))
            {
               SafetyMessageStatus = SafetyMessageStatus.UnRead;
            }
            safetyMessage = value;
         }
      }

      public string SafteyMessageType { get; set; }

      public int SafetyDestinationMMSI { get; set; }

      public SafetyMessageStatus SafetyMessageStatus { get; private set; }

      /// <summary>
      /// True while the retained copy has text; setting true copies the current message, its
      /// receive time and its type, setting false goes through ClearRetainedSafetyMessage.
      /// </summary>
      public bool SafteyMessageIsRetained
      {
         get
         {
            return !string.IsNullOrEmpty(this.RetainedSafetyMessage);
         }

         set
         {
            if (!value)
            {
               ClearRetainedSafetyMessage();
            }
            else
            {
               retainedSafetyMessage = SafetyMessage;
               RetainedMessageReceivedAt = SafetyMessageReceivedAt;
               RetainedMessageType = SafteyMessageType;
            }
         }
      }

      public DateTime SafetyMessageReceivedAt;

      public string RetainedSafetyMessage
      {
         get { return retainedSafetyMessage; }
      }

      public DateTime RetainedMessageReceivedAt;

      public string RetainedMessageType { get; set; }

      public void ClearRetainedSafetyMessage()
      {
         retainedSafetyMessage = (this.SafteyMessageIsRetained) ? string.Empty : SafetyMessage;
         RetainedMessageType = string.Empty;
      }

      public void MarkAsRead()
      {
         SafetyMessageStatus = SafetyMessageStatus.Read;
      }

      public bool IsUnRead
      {
         get { return this.SafetyMessageStatus == SafetyMessageStatus.UnRead; }
      }

      private string safetyMessage;
      private string retainedSafetyMessage;

      public float COG
      {
         get { return (float)Vector.Course; }
         set { Vector.Course = value; }
      }

      public string COGFormatted
      {
         get { return string.Format("{0:000.0}{1}", COG, BearingType); }
      }

      public string Destination { get; set; }

      public float Draught { get; set; }

      public int LatestSequentialId { get; set; }

      public DateTime? ETA { get; set; }

      /// <summary>
      /// Without an instrument panel there is no own ship and 0 is shown. Own ship is passed as t1
      /// and this target's DR snapshot as t2.
      /// </summary>
      public double CPA
      {
         get
         {
            if (InstrumentPanel.TheInstrumentPanel == null)
               return 0;

            return GetCPA(InstrumentPanel.TheInstrumentPanel.GetOwnLatest());
         }
      }

      public double InterceptCourse
      {
         get
         {
            if (InstrumentPanel.TheInstrumentPanel == null)
               return 0;

            return GetInterceptCourse(InstrumentPanel.TheInstrumentPanel.GetOwnLatest());
         }
      }

      public string InterceptCourseFormatted
      {
         get { return string.Format("{0:000.0}{1}", this.InterceptCourse, BearingType); }
      }

      /// <summary>
      /// Measures against this target's DR position rather than its last reported fix, so the
      /// figure ages along with the report.
      /// </summary>
      public double GetCPA(ITarget target)
      {
         VesselTarget vesselAsDr = GetTargetAsDr();
         return CalculateCPA(target, vesselAsDr);
      }

      /// <summary>
      /// Builds a separate VesselTarget with the MMSI as name, the current DR position and the
      /// current COG and SOG, so the calculations never touch this target's own Fix or Vector. If
      /// DR is null the snapshot has no position and CalculateCPA returns 0.
      /// </summary>
      private VesselTarget GetTargetAsDr()
      {
         VesselTarget vesselAsDr = new VesselTarget();
         vesselAsDr.Name = Convert.ToString(this.MMSI);
         vesselAsDr.Fix = new Fix();
         vesselAsDr.Fix.GeogPosition = this.DR;
         vesselAsDr.Vector = new VesselVector();
         vesselAsDr.Vector.Course = this.COG;
         vesselAsDr.Vector.Speed = this.SOG;
         return vesselAsDr;
      }

      /// <summary>
      /// The DR snapshot is the vessel to be reached and the given target is the one steering to
      /// intercept it.
      /// </summary>
      public double GetInterceptCourse(ITarget interceptor)
      {
         VesselTarget vesselAsDr = GetTargetAsDr();

         var interceptCourse = InterceptCourseCalculator.GetInterceptCourse(vesselAsDr, interceptor);

         return interceptCourse;
      }

      public double TCPA
      {
         // Without an instrument panel there is no own-ship fix, so 0 is shown, as for CPA and
         // InterceptCourse.
         get
         {
            if (InstrumentPanel.TheInstrumentPanel == null)
               return 0;

            return GetTCPA(InstrumentPanel.TheInstrumentPanel.GetOwnLatest());
         }
      }

      public string TCPAFormated
      {
         get
         {
            if (TCPA < 0)
               return "Past";

            return $"{TCPA:0.0} mins";
         }
      }

      /// <summary>
      /// Builds the same DR snapshot as GetTargetAsDr and turns CalculateTCPA's hours into minutes,
      /// so 0.25 h becomes 15.
      /// </summary>
      public double GetTCPA(ITarget target)
      {
         VesselTarget vesselAsDr = new VesselTarget();
         vesselAsDr.Name = Convert.ToString(this.MMSI);
         vesselAsDr.Fix = new Fix();
         vesselAsDr.Fix.GeogPosition = this.DR;
         vesselAsDr.Vector = new VesselVector();
         vesselAsDr.Vector.Course = this.COG;
         vesselAsDr.Vector.Speed = this.SOG;

         var tcpa = CalculateTCPA(target, vesselAsDr);
         return tcpa * 60;
      }

      public float HDG
      {
         get { return this.hdg; }
         set { this.hdg = value; }
      }

      public string HDGFormatted
      {
         get { return string.Format("{0:000.0}{1}", this.HDG, BearingType); }
      }

      public string ImoNumber { get; set; }

      public int MMSI { get; set; }

      public int MsgType { get; set; }

      public int NavSat { get; set; }

      public DateTime Received { get; set; }

      public float SOG
      {
         get { return (float)Vector.Speed; }
         set { Vector.Speed = value; }
      }

      public string SOGFormatted
      {
         get { return string.Format("{0:000.0}{1}", SOG, "kn"); }
      }

      public string VesselName { get; set; }

      public string Name
      {
         get
         {
            return this.VesselName;
         }
      }

      public GeogPosition GeogPosition
      {
         get { return this.Fix.GeogPosition; }
         set { this.Fix.GeogPosition = value; }
      }

      public bool IsLost { get; set; }

      public bool IsSleeping { get; set; }

      public bool IsAis { get; set; }

      /// <summary>
      /// A target counts as a vessel when none of the aid-to-navigation, SAR aircraft, SART-range
      /// or base-station tests hold.
      /// </summary>
      public bool IsVessel
      {
         get { return !IsAidToNavigation && !IsAircraftSAR && !IsSart && !IsBaseStation; }
      }

      public bool IsAidToNavigation { get; set; }

      public bool IsVirtual { get; set; }

      public bool IsSynthetic { get; set; }

      public bool IsSar { get; set; }

      public bool IsOwnShip { get; set; }

      public bool IsRaconLight
      {
         get
         {
            return ((int)AtoNStatus > 224);
         }
      }

      public CargoCategory CargoCategory { get; set; }

      public bool IsSart
      {
         get { return (MMSI >= 970000000 && MMSI <= 970999999); }
      }

      public bool IsMobile
      {
         get { return (MMSI >= 998000000 && MMSI <= 999999000); }
      }

      public bool IsAircraftSAR { get; set; }

      public AircraftType AircraftType { get; set; }

      public bool IsBaseStation { get; set; }

      public IAlert Alarm { get; set; }

      public bool IsSelected { get; set; }

      public bool IsDangerous { get; set; }

      public double Range { get; set; }

      public double Bearing { get; set; }

      public string BearingType
      {
         get { return "°T"; }
      }

      public string BearingFormatted
      {
         get { return string.Format("{0:000.0}{1}", this.Bearing, BearingType); }
      }

      /// <summary>
      /// Ranges under 1 NM are shown in metres using METERSinNAUTICALMILE; 1 NM and above stay in
      /// nautical miles, both to one decimal.
      /// </summary>
      public string RangeFormated
      {
         get
         {
            if (Range < 1)
               return string.Format("{0:0.0}{1}", Range * GeogPosition.METERSinNAUTICALMILE, "m");
            else
               return string.Format("{0:0.0}{1}", Range, "NM");
         }
      }

      public string CPAFormated
      {
         get { return string.Format("{0:0.00} {1}", this.CPA, "NM"); }
      }

      public string SpeedFormated
      {
         get { return ""; }
      }

      public int ShipType { get; set; }

      public int ToBow { get; set; }

      public int ToStern { get; set; }

      public int ToPort { get; set; }

      public int ToStarboard { get; set; }

      /// <summary>
      /// Length and Beam are sums of the offsets to bow and stern and to port and starboard.
      /// </summary>
      public int Length { get { return ToBow + ToStern; } }

      public int Beam { get { return ToPort + ToStarboard; } }

      public int EPFD { get; set; }

      public bool IsRaim { get; set; }

      public bool DTE { get; set; }

      private double rng;

      /// <summary>
      /// Great-circle distance from the latest own fix to this target's DR position. It needs an
      /// IFixHandler, a DR position and an own fix; otherwise, or when the distance call throws,
      /// the last stored range is returned unchanged.
      /// </summary>
      public double GetRange()
      {
         if (this.GetFix != null)
         {
            if (this.Fix != null)
            {
               if (this.DR != null)
               {
                  IFix own = GetFix.GetLatest();
                  if (own != null)
                  {
                     try
                     {
                        rng = own.GeogPosition.GCDistTo(this.DR);
                     }
                     catch { }
                  }
               }
            }
         }
         return rng;
      }

      private double brg;

      /// <summary>
      /// Rhumb-line course from the own fix to the DR position, stored in brg under the same
      /// conditions as GetRange.
      /// </summary>
      public double GetBearing()
      {
         if (this.GetFix != null)
         {
            if (this.Fix != null)
            {
               if (this.DR != null)
               {
                  IFix own = GetFix.GetLatest();
                  if (own != null)
                  {
                     try
                     {
                        brg = own.GeogPosition.RLCourseTo(this.DR);
                     }
                     catch { }
                  }
               }
            }
         }
         return brg;
      }

      public string RepeatStatus { get; set; }

      public EPFDFixTypes FixType { get; set; }

      public AtoNStatus AtoNStatus { get; set; }

      private float hdg;

      public bool IsInterceptTarget { get; set; }

      #endregion imp ITrackedTarget
   }
}
