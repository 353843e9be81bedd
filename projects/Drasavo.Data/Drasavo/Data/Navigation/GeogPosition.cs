/*
 * Represents a latitude/longitude point in degrees and supplies the navigation math built on it:
 * angle wrapping, degree/minute/second splitting and formatting, rhumb line and great circle
 * course, distance and destination, nearest-neighbour search and proximity to a polyline. A single
 * point field holds latitude in y and longitude in x. The Latitude and Longitude setters raise
 * PropertyChanged and then OnUpdate, and the hemisphere and degree/minute/second properties
 * rebuild a value and write it back through those setters. Rhumb line methods without a Raw or KM
 * suffix take and return nautical miles, counting one minute of arc as one mile. OffsetAroundGC
 * writes the point directly, so the GCOffset methods move a position without notifications, while
 * NearestNeighbour caches its answer until ResetNearestNeighbour clears it.
 */
using Drasavo;
using Drasavo.IO.Spatial;
using Drasavo.Data.Query;

using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Drasavo.Data.Navigation
{
	[Serializable]
	public class GeogPosition : INotifyPropertyChanged, IGeogPosition, IEquatable<GeogPosition>
	{
	    /// <summary>
	    /// Shared generator drawn on by Verify; Randomise creates its own Random on each call
	    /// instead.
	    /// </summary>
	    private static Random rand = new Random();
		/// <summary>
		/// Every coordinate property reads and writes through this field. NonSerialized keeps it
		/// out of runtime binary serialization, while XmlSerializer carries the position through
		/// the public read/write Latitude and Longitude properties.
		/// </summary>
		[NonSerialized]
		private GPoint point;

		public const double PI = Math.PI;
		public const double PI2 = 2 * Math.PI;
		public const double PI_2 = Math.PI / 2;
		public const double PI3_2 = 3 * Math.PI / 2;
		public const double DEGREEStoRADIANS = Math.PI / 180;
		public const double RADIANStoDEGREES = 180 / Math.PI;
		public const double DEGREEStoMINUTES = 60;
		/// <summary>
		/// Scales a fraction of a minute to hundredths, as used by AbsAngle_Sec_AsDecimal and the
		/// ABS_*_Decimal setters.
		/// </summary>
		public const int DECIMALFACTOR = 100;
		public const double WGS_E = 0.081819194;
		public const double WGS84SEMIMAJOR = 6378137; //meters
		public const double ONEOVERWGS84SEMIMAJOR = 1 / WGS84SEMIMAJOR; //per meter
		public const int METERSinNAUTICALMILE = 1852;

		/// <summary>
		/// Invoked by DoUpdate after every NotifyPropertyChanged call, so it runs once per property
		/// name raised.
		/// </summary>
		[XmlIgnore]
		public Action OnUpdate { get; set; }

		/// <summary>
		/// Creates a set of spiral search way points and then returns them.
		/// The legs are built with rhumb line destinations.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="incrementNM"></param>
		/// <param name="legCount"></param>
		/// <returns></returns>
		public static List<GeogPosition> CreateSpiralSearchPattern(GeogPosition start, float incrementNM, int legCount)
		{
			List<GeogPosition> searchPts = new List<GeogPosition>();

			double dist = 0;
			GeogPosition position = start;

			// The start instance itself is the first entry, so the list holds legCount + 1
			// positions, and only start when legCount is 0 or less.
			searchPts.Add(position);

			int direction = 0;
			int multiplier = 0;

			// Even i runs north or south and odd i east or west; multiplier grows by one every two
			// legs and its parity picks the sense, giving an expanding square: with incrementNM 1
			// the legs are N 1, E 1, S 2, W 2, N 3, E 3 and so on.
			for (int i = 0; i < legCount; i++)
			{
				direction = i % 2;
				multiplier = i / 2 + 1;
				dist = multiplier * incrementNM;

				if (direction == 0)
				{
					if (multiplier % 2 == 1)
					{
						position = GeogPosition.RLDestination(position, 0, dist);
						searchPts.Add(position);
					}
					else
					{
						position = GeogPosition.RLDestination(position, 180, dist);
						searchPts.Add(position);
					}
				}
				else
				{
					if (multiplier % 2 == 1)
					{
						position = GeogPosition.RLDestination(position, 90, dist);
						searchPts.Add(position);
					}
					else
					{
						position = GeogPosition.RLDestination(position, 270, dist);
						searchPts.Add(position);
					}
				}
			}
			return searchPts;
		}

		/// <summary>
		/// Normalize an angle to the range [0, 360)
		/// </summary>
		/// <param name="angle"></param>
		/// <returns></returns>
		public static double NormalizeAngle360(double angle)
		{
			// Inputs at or beyond ±1080 come back unchanged; inside that range a few steps
			// suffice, e.g. -30 becomes 330 and 725 becomes 5.
			if (angle > -1080 && angle < 1080)
			{
				while (angle >= 360)
					angle -= 360;

				while (angle < 0)
					angle += 360;
			}
			return angle;
		}


		/// <summary>
		/// Wraps into [0, normalAngle) by repeated steps, so normalAngle must be positive: 370 with
		/// 360 gives 10, -30 with 180 gives 150.
		/// </summary>
		public static double NormalizeAngle(double angle, double normalAngle)
		{
			while (angle >= normalAngle)
				angle -= normalAngle;

			while (angle < 0)
				angle += normalAngle;

			return angle;
		}

		/// <summary>
		/// Unsigned difference in [0, 180] taken the short way round: 170 and -170 become 170 and
		/// 190, differ by -20 and give 20; 10 and 350 differ by -340, which becomes 20.
		/// </summary>
		public static double DLong(double longA, double longB)
		{
			double a = NormalizeAngle360(longA);
			double b = NormalizeAngle360(longB);
			double dLong = a - b;

			if (dLong > 180)
				dLong = 360 - dLong;

			if (dLong < -180)
				dLong = 360 + dLong;

			return Math.Abs(dLong);
		}

		/// <summary>
		/// Wraps into [-180, 180): 190 becomes -170 and 180 becomes -180.
		/// </summary>
		public static double NormalizeLongtitude(double angle)
		{
			while (angle >= 180)
				angle -= 360;

			while (angle < -180)
				angle += 360;

			return angle;
		}

		/// <summary>
		/// Maps by steps of 180 into [0, 180), so -30 becomes 150.
		/// </summary>
		public static double NormalizeAngle180(double angle)
		{
			while (angle >= 180)
				angle -= 180;

			while (angle < 0)
				angle += 180;

			return angle;
		}

		/// <summary>
		/// Unsigned latitude difference in degrees: 30 and -30 give 60, 50 and -45 give 95.
		/// </summary>
		public static double DLat(double latA, double latB)
		{
			double dLat = latA - latB;

			return Math.Abs(dLat);
		}

		#region Static Angle Math Helpers

		public GeogPosition()
		{
		}

		public GeogPosition(GPoint point)
		{
			this.point = point;
		}

		public GeogPosition(GeogPosition geog)
		{
			this.point = geog.point;
		}

		/// <summary>
		/// Latitude is stored as given without clamping; longitude is wrapped unless normalize is
		/// false, which RLDestinationRadian passes through to keep unwrapped results.
		/// </summary>
		public GeogPosition(double latitude, double longitude, bool normalize = true)
		{
			this.point = new GPoint();
			this.point.y = latitude;
			this.point.x = normalize ? GeogPosition.NormalizeLongtitude(longitude) : longitude;
		}

		public override string ToString()
		{
			return string.Format("Lat: {0}, Long: {1}", point.y, point.x);
		}

		public static double AngleAsRadian(double angle)
		{
			return angle * DEGREEStoRADIANS;
		}

		public static double RadianAsAngle(double radian)
		{
			return radian * RADIANStoDEGREES;
		}

		/// <summary>
		/// The int cast truncates toward zero, so 33.9 and -33.9 both give 33.
		/// </summary>
		public static int AbsAngle_Deg_Part(double angle)
		{
			var angle_Deg = (int)Math.Abs(angle);
			return angle_Deg;
		}

		public static int AbsAngle_Min_Part(double angle)
		{
			var angle_Deg = AbsAngle_Deg_Part(angle);
			// Minutes are rounded to two places before the int cast truncates: 30.508333 gives
			// 0.508333 × 60 = 30.49998, rounded 30.5, then 30.
			var angle_Min = (int)Math.Round((Math.Abs(angle) - angle_Deg) * GeogPosition.DEGREEStoMINUTES, 2);
			return angle_Min;
		}

		public static int AbsAngle_Sec_Part(double angle)
		{
			var angle_Deg = AbsAngle_Deg_Part(angle);
			var angle_Min = AbsAngle_Min_Part(angle);
			// remainder is what lies below the whole minute, in degrees; times 3600 it is seconds.
			// For 30.508333 the parts are 30 and 30, the remainder 0.008333 and the result 30.
			var remainder = (Math.Abs(angle) - (angle_Deg + (angle_Min / GeogPosition.DEGREEStoMINUTES)));
			int angle_Sec = (int)Math.Round((remainder * GeogPosition.DEGREEStoMINUTES * GeogPosition.DEGREEStoMINUTES), 0);
			return angle_Sec;
		}

		public static int AbsAngle_Sec_AsDecimal(double angle)
		{
			var angle_Deg = AbsAngle_Deg_Part(angle);
			var angle_Min = AbsAngle_Min_Part(angle);
			var remainder = (Math.Abs(angle) - (angle_Deg + (angle_Min / GeogPosition.DEGREEStoMINUTES)));
			// The same remainder scaled by 60 × DECIMALFACTOR gives hundredths of a minute instead
			// of seconds: 0.008333 × 6000 = 50.
			int angle_Sec = (int)Math.Round((remainder * GeogPosition.DEGREEStoMINUTES * GeogPosition.DECIMALFACTOR), 0);
			return angle_Sec;
		}

		/// <summary>
		/// Degrees and decimal minutes with the hemisphere letter taken from the sign: -33.5
		/// becomes "33° 30.0 S", and 0 counts as N.
		/// </summary>
		public static string FormatAsLatToString(GPoint point)
		{
			string prefix = "";
			double value = 0;

			if (point.y >= 0)
			{
				value = point.y;
				prefix = "N"; // North
			}
			else
			{
				value = point.y * -1;
				prefix = "S"; //South
			}

			var deg = (int)(value);
			var mins = (value - deg) * GeogPosition.DEGREEStoMINUTES;
			return string.Format("{0:00}° {1:00.0} {2}", deg, mins, prefix);
		}

		public static string FormatAsLongToString(GPoint point)
		{
			string prefix = "";
			double value = 0;

			// The longitude is wrapped before its sign is read, so 190 prints as "170° 00.0 W" and
			// 0 counts as E.
			double wrapValue = NormalizeLongtitude(point.x);

			if (wrapValue >= 0)
			{
				value = wrapValue;
				prefix = "E";
			}
			else
			{
				value = wrapValue * -1;
				prefix = "W";
			}

			var deg = (int)(value);
			var mins = (value - deg) * GeogPosition.DEGREEStoMINUTES;
			return string.Format("{0:000}° {1:00.0} {2}", deg, mins, prefix);
		}

		public static GeogPosition Randomise(GeogPosition postion)
		{
			// Bearing is a whole degree from 0 to 358, since Next excludes its upper bound, and
			// the distance is up to 10 metres expressed in nautical miles, the unit RLDestination
			// takes.
			var random = new Random();
			var brg = random.Next(0, 359);
			var dis = (random.NextDouble() * 10) / GeogPosition.METERSinNAUTICALMILE;

			return postion.RLDestination(brg, dis);
		}

		/// <summary>
		/// Same jitter as Randomise, drawn from the shared static generator.
		/// </summary>
		public static GeogPosition Verify(GeogPosition position)
		{
			double brg = rand.Next(0, 359);
			double dis = (rand.NextDouble() * 10) / GeogPosition.METERSinNAUTICALMILE;

			return position.RLDestination(brg, dis);
		}

	    #endregion

		#region Membersl

		/// <summary>
		/// radius is in nautical miles and is converted to metres before being handed to LineTester
		/// along with Mercator-projected points. A line crossing the date line is split into pieces
		/// first and the loop stops at the first piece the point is near; otherwise the whole line
		/// is tested once.
		/// </summary>
		public bool ProximityCheck(IEnumerable<GPoint> line, double radius)
		{
			bool tc = false;

			MercatorProjection projection = new MercatorProjection();
			var radiusMeters = radius * GeogPosition.METERSinNAUTICALMILE;

			if (PointsCollectionSplitter.CrossesDateLine(line))
			{
				var spl = PointsCollectionSplitter.DateLineSplit(line.ToList());

				foreach (var splx in spl)
				{
					var pts = projection.Project(splx).ToList();
					var gb = GBounds.Calcbounds(pts);
					var lineTester = new LineTester(pts, gb, false, radiusMeters);
					lineTester.DetectOnly = true;
					lineTester.InternalOnly = true;
					lineTester.DistanceCalc = new Distance(projection);
					var pp = projection.Project(this.point);
					tc = lineTester.PointIsNearTo(pp.x, pp.y);
					if (tc) break;
				}
			}
			else
			{
				var pts = projection.Project(line).ToList();
				var gb = GBounds.Calcbounds(pts);
				var lineTester = new LineTester(pts, gb, false, radiusMeters);
				lineTester.DetectOnly = true;
				lineTester.InternalOnly = true;
				lineTester.DistanceCalc = new Distance(projection);
				var pp = projection.Project(this.point);
				tc = lineTester.PointIsNearTo(pp.x, pp.y);
			}

			return tc;
		}

		public double Latitude
		{
			get { return this.point.y; }
			set
			{
				// Any different value is stored, but notifications, and through them OnUpdate,
				// fire only for changes above 0.0001 degrees (about 11 m of latitude), so several
				// small nudges can add up without an event.
				if (point.y != value)
				{
					var change = Math.Abs(point.y - value);
					this.point.y = value;

					if (change > 0.0001)
					{
						this.NotifyPropertyChanged("Latitude");
						this.NotifyPropertyChanged("LatitudeAsString");
						this.NotifyPropertyChanged("ETA");
					}
				}
			}
		}

		/// <summary>
		/// Latitude 0 reads as not north. Setting flips the sign only when it disagrees, so setting
		/// true on 0 leaves 0.
		/// </summary>
		[XmlIgnore]
		public bool IsNorth
		{
			get { return Latitude > 0; }
			set
			{
				if (value == true)
				{
					if (Latitude < 0)
						Latitude = Latitude * -1;
				}
				else
				{
					if (Latitude > 0)
						Latitude = Latitude * -1;
				}
			}
		}

		/// <summary>
		/// Replaces the whole degrees and keeps the fraction and hemisphere: -33.5 set to 40 keeps
		/// 0.5, giving 40.5 stored as -40.5. As IsNorth is false at exactly 0, latitude 0 set to 10
		/// is stored as -10.
		/// </summary>
		[XmlIgnore]
		public int ABS_Latitude_Deg
		{
			get { return AbsAngle_Deg_Part(Latitude); }
			set
			{
				var latD = AbsAngle_Deg_Part(this.Latitude);

				if (value != latD)
				{
					var remainder = Math.Abs(Math.Abs(this.Latitude) - latD);
					var result = value + remainder;

					if (this.IsNorth == true)
						this.Latitude = result;
					else
						this.Latitude = result * -1;
				}
			}
		}

		/// <summary>
		/// latS is the part below the whole minute, in degrees, so it survives a minute edit:
		/// 30.5125 set to 10 minutes gives 30 + 10/60 + 0.0125 = 30.179167.
		/// </summary>
		[XmlIgnore]
		public int ABS_Latitude_Min
		{
			get { return AbsAngle_Min_Part(this.Latitude); }
			set
			{
				var latD = AbsAngle_Deg_Part(this.Latitude);
				var latM = AbsAngle_Min_Part(this.Latitude);

				if (value != latM)
				{
					var latS = Math.Abs(Math.Abs(this.Latitude) - (latD + (latM / GeogPosition.DEGREEStoMINUTES)));
					var result = latD + (value / GeogPosition.DEGREEStoMINUTES) + latS;

					if (this.IsNorth == true)
						Latitude = result;
					else
						Latitude = result * -1;
				}
			}
		}

		/// <summary>
		/// Rebuilds from whole degrees, whole minutes and the new seconds, dropping any fraction of
		/// a second, with no equality check before writing: 30.5125 set to 15 gives 30 + 30/60 +
		/// 15/3600 = 30.504167.
		/// </summary>
		[XmlIgnore]
		public int ABS_Latitude_Sec
		{
			get { return AbsAngle_Sec_Part(this.Latitude); }
			set
			{
				var latD = AbsAngle_Deg_Part(this.Latitude);
				var latM = AbsAngle_Min_Part(this.Latitude);
				var latS = AbsAngle_Sec_Part(this.Latitude);

				var result = latD + (latM / GeogPosition.DEGREEStoMINUTES) + (value / Math.Pow(GeogPosition.DEGREEStoMINUTES, 2));

				if (this.IsNorth == true)
					Latitude = result;
				else
					Latitude = result * -1;
			}
		}

		/// <summary>
		/// value is hundredths of a minute, worked through in decimal: with 30.5 and value 25, 0.25
		/// + 30 minutes = 30.25, divided by 60 is 0.5041667, giving 30.5041667.
		/// </summary>
		[XmlIgnore]
		public int ABS_Latitude_Decimal
		{
			get { return AbsAngle_Sec_AsDecimal(this.Latitude); }
			set
			{
				var latD = AbsAngle_Deg_Part(this.Latitude);
				var latM = AbsAngle_Min_Part(this.Latitude);

				decimal decV = Convert.ToDecimal(value) / GeogPosition.DECIMALFACTOR;
				decV = (decV + latM) / Convert.ToDecimal(GeogPosition.DEGREEStoMINUTES);
				decV = latD + decV;

				var result = (double)decV;

				if (this.IsNorth == true)
					Latitude = result;
				else
					Latitude = result * -1;
			}
		}

		[XmlIgnore]
		public double LatAsRad
		{
			get { return GeogPosition.AngleAsRadian(this.point.y); }
		}

		/// <summary>
		/// Meridional parts on a sphere in minutes of arc: ln(tan(lat/2 + 45°)) converted from
		/// radians to minutes. At 0° it is 0; at 60° ln(tan 75°) ≈ 1.317, times 3437.75 ≈ 4527.
		/// </summary>
		[XmlIgnore]
		public double LatAsMerParts
		{
			get
			{
				return Math.Log((Math.Tan(LatAsRad / 2 + Math.PI / 4))) * GeogPosition.RADIANStoDEGREES * GeogPosition.DEGREEStoMINUTES;
			}
		}

		[XmlIgnore]
		public string LatitudeAsString
		{
			get { return GeogPosition.FormatAsLatToString(point); }

		}

		[XmlIgnore]
		public string LongitudeAsString
		{
			get { return GeogPosition.FormatAsLongToString(point); }
		}

		/// <summary>
		/// Two-digit whole degrees followed by minutes to six places, in invariant culture so the
		/// separator is '.': 33.5 gives "3330.000000".
		/// </summary>
		[XmlIgnore]
		public string LatitudeAs61162Format
		{
			get
			{
				var deg = (int)this.Latitude;
				var mins = Math.Round(((decimal)(this.Latitude - Math.Floor(this.Latitude)) * 60), 6);

				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00}{1:00.000000}", deg, mins);
			}
		}

		/// <summary>
		/// Same 0.0001 degree notification threshold as Latitude; the value is not wrapped here,
		/// unlike in the constructor.
		/// </summary>
		public double Longitude
		{
			get { return this.point.x; }
			set
			{
				if (this.point.x != value)
				{
					var change = Math.Abs(this.point.x - value);
					this.point.x = value;

					if (change > 0.0001)
					{
						this.NotifyPropertyChanged("Longitude");
						this.NotifyPropertyChanged("LongitudeAsString");
						this.NotifyPropertyChanged("ETA");
					}
				}
			}
		}

		/// <summary>
		/// The setter goes through the Longitude and then the Latitude setter, so each coordinate
		/// raises its own notifications.
		/// </summary>
		[XmlIgnore]
		public GPoint Point
		{
			get { return point; }
			set
			{
				this.Longitude = value.x;
				this.Latitude = value.y;
			}
		}


		/// <summary>
		/// As with IsNorth, longitude 0 reads as not east and setting flips the sign only when it
		/// disagrees.
		/// </summary>
		[XmlIgnore]
		public bool IsEast
		{
			get { return Longitude > 0; }
			set
			{
				if (value == true)
				{
					if (this.Longitude < 0)
						this.Longitude = this.Longitude * -1;
				}
				else
				{
					if (this.Longitude > 0)
						this.Longitude = this.Longitude * -1;
				}
			}
		}

		/// <summary>
		/// Mirror of ABS_Latitude_Deg with IsEast deciding the sign, so at longitude 0 the result
		/// is stored as west.
		/// </summary>
		[XmlIgnore]
		public int ABS_Longitude_Deg
		{
			get { return AbsAngle_Deg_Part(Longitude); }
			set
			{
				var lonD = AbsAngle_Deg_Part(this.Longitude);

				if (value != lonD)
				{
					var remainder = Math.Abs(Math.Abs(this.Longitude) - lonD);
					var result = value + remainder;

					if (this.IsEast == true)
						this.Longitude = result;
					else
						this.Longitude = result * -1;
				}
			}
		}

		/// <summary>
		/// Mirror of ABS_Latitude_Min: the sub-minute remainder lonS is kept when the minutes
		/// change.
		/// </summary>
		[XmlIgnore]
		public int ABS_Longitude_Min
		{
			get { return AbsAngle_Min_Part(this.Longitude); }
			set
			{
				var lonD = AbsAngle_Deg_Part(this.Longitude);
				var lonM = AbsAngle_Min_Part(this.Longitude);

				if (value != lonM)
				{
					var lonS = Math.Abs(Math.Abs(this.Longitude) - (lonD + (lonM / GeogPosition.DEGREEStoMINUTES)));
					var result = lonD + (value / GeogPosition.DEGREEStoMINUTES) + lonS;

					if (this.IsEast == true)
						Longitude = result;
					else
						Longitude = result * -1;
				}
			}
		}

		/// <summary>
		/// Mirror of ABS_Latitude_Sec: whole degrees and minutes are kept, the seconds replaced and
		/// any fraction below a second dropped.
		/// </summary>
		[XmlIgnore]
		public int ABS_Longitude_Sec
		{
			get { return AbsAngle_Sec_Part(this.Longitude); }
			set
			{
				var lonD = AbsAngle_Deg_Part(this.Longitude);
				var lonM = AbsAngle_Min_Part(this.Longitude);
				var lonS = AbsAngle_Sec_Part(this.Longitude);

				var result = lonD + (lonM / GeogPosition.DEGREEStoMINUTES) + (value / Math.Pow(GeogPosition.DEGREEStoMINUTES, 2));

				if (this.IsEast == true)
					Longitude = result;
				else
					Longitude = result * -1;
			}
		}

		/// <summary>
		/// Mirror of ABS_Latitude_Decimal: value is hundredths of a minute added to the whole
		/// minutes.
		/// </summary>
		[XmlIgnore]
		public int ABS_Longitude_Decimal
		{
			get { return AbsAngle_Sec_AsDecimal(this.Longitude); }
			set
			{
				var lonD = AbsAngle_Deg_Part(this.Longitude);
				var lonM = AbsAngle_Min_Part(this.Longitude);

				decimal decV = Convert.ToDecimal(value) / GeogPosition.DECIMALFACTOR;
				decV = (decV + lonM) / Convert.ToDecimal(GeogPosition.DEGREEStoMINUTES);
				decV = lonD + decV;

				var result = (double)decV;

				if (this.IsEast == true)
					Longitude = result;
				else
					Longitude = result * -1;
			}
		}

		/// <summary>
		/// Degrees and minutes are joined as text, reparsed as one decimal, then padded to five
		/// integer digits with trailing zero decimals removed: 5.25 gives 5 and 15, read back as
		/// 515 and formatted as "00515".
		/// </summary>
		[XmlIgnore]
		public string LongitudeAs61162Format
		{
			get
			{
				var deg = (int)this.Longitude;
				var mins = Math.Round(((decimal)(this.Longitude - Math.Floor(this.Longitude)) * 60), 6);

				var full = decimal.Parse(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", deg, mins), System.Globalization.CultureInfo.InvariantCulture);

				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00000.######;00000.######; 00000.00}", full);
			}
		}

		/// <summary>
		/// Being virtual, a derived type may override what happens after each notification.
		/// </summary>
		public virtual void DoUpdate()
		{
			if (OnUpdate != null)
				OnUpdate();
		}

		/// <summary>
		/// Difference of meridional parts, this minus position, in minutes; positive when this lies
		/// further north, which RLCourseTo relies on to pick the quadrant.
		/// </summary>
		public double DMP(GeogPosition position)
		{
			return this.LatAsMerParts - position.LatAsMerParts;
		}

		#region Rhumb Line Calcs

		/// <summary>
		/// Calcualates the course to position using
		/// Rhumb Line Calculations
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public double RLCourseTo(GeogPosition position)
		{
			// deltaLong is unsigned and deltaMerc signed, so Atan gives a raw angle whose quadrant
			// is set below. From (0,0) to (10,10): deltaLong 600, deltaMerc about -603, Atan about
			// -44.9, and as this longitude is smaller the course is 44.9; in reverse Atan gives
			// +44.9 and the course is 224.9.
			bool gt180 = false;

			double courseTo = 0;

			// A null position yields course 0.
			if (position != null)
			{
				double deltaLong = GeogPosition.DLong(this.Longitude, position.Longitude) * GeogPosition.DEGREEStoMINUTES;
				double deltaMerc = this.DMP(position);

				// On equal latitudes deltaMerc is 0 and the division gives positive infinity; Atan
				// of that is 90, which the rules below turn into 90 or 270.
				if (deltaLong != 0)
				{
					courseTo = Math.Atan(deltaLong / deltaMerc) * GeogPosition.RADIANStoDEGREES;

					// These are distances from the antimeridian. When the longitudes have opposite
					// signs and together lie less than 180° from it, the route is taken across 180°
					// and the east/west sense of the quadrant rules is swapped.
					double a = DLong(180, Longitude);
					double b = DLong(180, position.Longitude);

					if (Longitude > 0 && position.Longitude < 0)
					{
						if (a + b < 180)
						{
							gt180 = true;
						}
					}

					if (Longitude < 0 && position.Longitude > 0)
					{
						if (a + b < 180)
						{
							gt180 = true;
						}
					}

					// Without a crossing, a smaller own longitude means the target lies east,
					// giving 0 to 180, and otherwise west, giving 180 to 360; with a crossing the
					// two branches are exchanged.
					if (gt180 == false)
					{
						if (Longitude < position.Longitude)
						{
							if (courseTo > 0)
							{
								courseTo = 180 - courseTo;
							}
							else
							{
								courseTo = courseTo * -1;
							}
						}
						else
						{
							if (courseTo > 0)
							{
								courseTo = 180 + courseTo;
							}
							else
							{
								courseTo = 360 + courseTo;
							}
						}
					}
					else
					{
						if (Longitude < position.Longitude)
						{
							if (courseTo > 0)
							{
								courseTo = 180 + courseTo;
							}
							else
							{
								courseTo = 360 + courseTo;
							}
						}
						else
						{
							if (courseTo > 0)
							{
								courseTo = 180 - courseTo;
							}
							else
							{
								courseTo = courseTo * -1;
							}
						}
					}
				}
				else
				{
					// Same longitude: due south when this is further north, otherwise due north;
					// identical positions give 0.
					if (this.Latitude > position.Latitude)
					{
						courseTo = 180;
					}
					else
					{
						courseTo = 0;
					}
				}
			}
			return courseTo;
		}

		/// <summary>
		/// Calculates the distance to position using
		/// Rhumb Line Calculations
		/// </summary>
		/// <param name="position"></param>
		/// <returns>returns distance in minutes of latitude. 1 minute = appx. 1 nautical mile</returns>
		public double RLDistTo(GeogPosition position)
		{
			// A null position gives 0.
			double distance = 0;

			if (position != null)
			{
				double deltaLatitude = GeogPosition.DLat(this.Latitude, position.Latitude) * GeogPosition.DEGREEStoMINUTES;
				double parallelDistance = 0;
				double distanceFactor = 0;

				// Along a parallel the course is 90 or 270 and 1/cos would blow up, so departure,
				// dLong × cos(lat), is used; otherwise distance is dLat / cos(course). From (0,0)
				// to (10,10) that is 600 / cos 44.85 ≈ 846 NM.
				if (Math.Abs(deltaLatitude) < 1e-10)
				{
					parallelDistance = Math.Abs(GeogPosition.DLong(this.Longitude, position.Longitude) * GeogPosition.DEGREEStoMINUTES
					* Math.Cos(this.Latitude * GeogPosition.DEGREEStoRADIANS));
				}
				else
				{
					double angle = Math.Cos(this.RLCourseTo(position) * GeogPosition.DEGREEStoRADIANS);
					distanceFactor = 1 / angle;
					parallelDistance = Math.Abs(deltaLatitude * distanceFactor);
				}
				distance = parallelDistance;
			}
			return distance;
		}

		public double RLDistToKM(GeogPosition position)
		{
			// 111.3195 km is one degree of arc on a sphere of radius 6378.137 km (2π × 6378.137 /
			// 360); nautical miles over 60 are degrees, so 60 NM gives about 111.32 km.
			var kmPerDegree = 111.31949079327356;
			var dist = kmPerDegree * RLDistTo(position) / GeogPosition.DEGREEStoMINUTES;
			return dist;
		}

		public double RLRawDistToKM(GeogPosition position)
		{
			// RLRawDistTo returns radians; the semi-major axis in km turns them into kilometres.
			return RLRawDistTo(position) * (WGS84SEMIMAJOR / 1000);
		}

		/// <summary>
		/// Computes the rhumb line distance between this position and the destination position
		/// returns dist in radians, multiply by 6378.137 for KM
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public double RLRawDistTo(GeogPosition position)
		{
			var lat1 = this.LatAsRad;
			var lat2 = position.LatAsRad;

			var dLat = lat2 - lat1;
			var dLong = (position.Longitude - Longitude) * GeogPosition.DEGREEStoRADIANS;

			// Takes the short way across the antimeridian: 170 to -170 gives -340°, which exceeds
			// π and becomes 2π - 340° = 20°.
			if (Math.Abs(dLong) > PI)
			{
				dLong = dLong > 0 ? -(PI2 - dLong) : (PI2 + dLong);
			}

			var val1 = Math.Tan(lat2 / 2 + Math.PI / 4);
			var val2 = Math.Tan(lat1 / 2 + Math.PI / 4);
			var val3 = Math.Log(val1 / val2);
			var dProj = Math.Cos(lat1);

			// dProj is latitude change over Mercator stretch; for east-west lines, or when the log
			// is zero or NaN, it stays at cos(lat1), the east-west scale at the start. The result
			// is the length sqrt(dLat² + dProj² dLong²).
			if (Math.Abs(dLat) > 1e-12 && !double.IsNaN(val3) && val3 != 0)
			{
				dProj = dLat / val3;
			}

			return Math.Sqrt(dLat * dLat + dProj * dProj * dLong * dLong);
		}

		public static bool IsFinite(double x)
		{
			return (!(double.IsInfinity(x) || double.IsNaN(x)));
		}

		public static GeogPosition RLDestination(GeogPosition startPosition, double brng, double dist)
		{
			// dist is nautical miles, turned into radians of arc through degrees (÷60). Distances
			// under 0.000005 NM (about 9 mm) return the start instance itself, not a new position,
			// so mutating the result also mutates start.
			var rDist = dist / GeogPosition.DEGREEStoMINUTES * GeogPosition.DEGREEStoRADIANS;
			var rBrng = brng * GeogPosition.DEGREEStoRADIANS;

			if (brng == 0 && dist == 0)
				return startPosition;
			else if (Math.Abs(dist) < 0.000005)
				return startPosition;

			return RLDestinationRadian(startPosition, rBrng, rDist);
		}

		/// <summary>
		/// Determines the destination location based on start position, heading and distance.
        /// These equations assume that spherical coordinates are 'bent' around the sphere
        /// and are not projected using a map projection.
		/// </summary>
		/// <param name="startPosition"></param>
		/// <param name="rBrg">in radians</param>
		/// <param name="rDist">in radians</param>
		/// <param name="normalise"></param>
		/// <returns></returns>
		public static GeogPosition RLDestinationRadian(GeogPosition startPosition, double rBrg, double rDist, bool normalise = true)
		{
			//put brg in the range considering potential negative side of the heading
			rBrg = Math.IEEERemainder(rBrg, PI2);

			// IEEERemainder gives a value in [-π, π]; adding 2π moves negatives into range, e.g.
			// -90° becomes 270°.
			if (rBrg < 0)
				rBrg += PI2;

			double phi1 = GeogPosition.DEGREEStoRADIANS * startPosition.Latitude;
			double alpha1 = GeogPosition.DEGREEStoRADIANS * startPosition.Longitude;

			double deltaY = rDist * Math.Cos(rBrg);
			double phi2 = phi1 + deltaY;
			double deltaPsi;
			double alpha2, longD, latD;

			// Due east or west the latitude does not change and the Mercator ratio is 0/0, so
			// cos(phi1) is used; elsewhere a non-finite ratio falls back the same way.
			if (Math.Abs(PI_2 - rBrg) < 1e-10 || Math.Abs(PI3_2 - rBrg) < 1e-10)
			{
				deltaPsi = Math.Cos(phi1);
			}
			else
			{
				double val1 = Math.Tan(phi2 / 2 + Math.PI / 4);
				double val2 = Math.Tan(phi1 / 2 + Math.PI / 4);
				var dPsi = Math.Log(val1 / val2);
				deltaPsi = (IsFinite(deltaY / dPsi)) ? (deltaY / dPsi) : (Math.Cos(phi1));
			}

			var deltaX = rDist * Math.Sin(rBrg) / deltaPsi;

			//fix to check range
			if (Math.Abs(phi2) > PI_2)
			{
				// Passing a pole reflects the latitude back: 100° becomes 80° and -100° becomes
				// -80°.
				phi2 = phi2 > 0 ? (PI - phi2) : (-PI - phi2);
			}

			// C# % keeps the dividend's sign, so 190° maps to -170° but -200° stays -200°; the
			// constructor, also given normalise, finishes the wrap to 160°.
			if (normalise == true)
				alpha2 = (alpha1 + deltaX + PI) % PI2 - PI;
			else
				alpha2 = alpha1 + deltaX;

			latD = phi2 * GeogPosition.RADIANStoDEGREES;
			longD = alpha2 * GeogPosition.RADIANStoDEGREES;

			return new GeogPosition(latD, longD, normalise);
		}

		public GeogPosition RLDestination(double brg, double dist)
        {
			return RLDestination(this, brg, dist);
        }

		public static GeogPosition RLDestinationKM(GeogPosition startPosition, double brng, double distKM, bool normalise = true)
		{
			// Kilometres become radians with a 6371 km radius; going straight to
			// RLDestinationRadian means there is no small-distance shortcut and a new position is
			// always built.
			var rDist = distKM / 6371; // mean earth radius in km
			var rBrng = AngleAsRadian(brng);
			return RLDestinationRadian(startPosition, rBrng, rDist, normalise);
		}

		#endregion

		#region Geodesic(?) Calcs

		/// <summary>
		/// Provides the bounding box of this position's region without using the spherical shift NB this is not a great circle offset
		/// method so that the use can construct bounds made up of rhumb line segments. NOTE1: Uses NMi for mertics Note2: this is 
		/// not a comprehensive method
		/// </summary>
		/// <param name="heightX_meters"></param>
		/// <param name="widthY_meters"></param>
		/// <returns></returns>
		public GBounds GetBounds(double heightX_meters, double widthY_meters)
		{
			// Both sizes go from metres to nautical miles, the unit RLDestination takes; the four
			// points lie on bearings 0, 180, 90 and 270 from this position, and the box comes from
			// the minimum and maximum of their latitudes and longitudes.
			double deltaNodLAT = heightX_meters / GeogPosition.METERSinNAUTICALMILE;
			double deltaEodLONG = widthY_meters / GeogPosition.METERSinNAUTICALMILE;

			GeogPosition UR = this.RLDestination(0, deltaEodLONG);
			GeogPosition LL = this.RLDestination(180, deltaEodLONG);
			GeogPosition UL = this.RLDestination(90, deltaNodLAT);
			GeogPosition LR = this.RLDestination(270, deltaNodLAT);

			var latN = Math.Min(LL.Latitude, UR.Latitude);
			var latS = Math.Max(LL.Latitude, UR.Latitude);
			var longW = Math.Min(LR.Longitude, UL.Longitude);
			var longE = Math.Max(LR.Longitude, UL.Longitude);
			return new GBounds(longW, latN, longE, latS);
		}

		/// <summary>
		/// Provides the great circle distance between the 'this' position and the 'position' in nautical miles,
		/// converting the central angle from radians to minutes of arc (1 minute = appx. 1 nautical mile).
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public double GCDistTo(GeogPosition position)
		{
			// The central angle in radians, turned into degrees and then times 60, is minutes of
			// arc, so 1° of arc gives 60 NM.
			return SphericalCosineLaw(position) * GeogPosition.RADIANStoDEGREES * GeogPosition.DEGREEStoMINUTES;
		}

		public double GCDistToKM(GeogPosition position)
		{
			// Central angle in radians times 6378.137 km.
			var radToKM = (WGS84SEMIMAJOR * 0.001);
			var dist = SphericalCosineLaw(position) * radToKM;
			return dist;
		}

		public void GCOffsetBy(double bearing, double nmiDistance)
		{
			// Moves this instance in place along a great circle, with nautical miles turned into
			// radians via degrees; the point field is written directly, so no PropertyChanged or
			// OnUpdate fires.
			var arcSweep = (nmiDistance / GeogPosition.DEGREEStoMINUTES) * GeogPosition.DEGREEStoRADIANS;
			OffsetAroundGC(bearing, arcSweep);
		}

		public void GCOffsetByKM(double bearing, double kmDistance)
		{
			// Kilometres to metres, then divided by the semi-major axis in metres, gives radians.
			var arcSweep = (kmDistance * 1000) * ONEOVERWGS84SEMIMAJOR;
			OffsetAroundGC(bearing, arcSweep);
		}

		#endregion

		/// <summary>
		/// NOTE: This is NOT a perfect split. Performs a great circle split of the length into route positions
		/// based on the split count. This is more of an interpolated/smooth split.
		/// </summary>
		/// <param name="toPosition"></param>
		/// <param name="numPts"></param>
		/// <returns></returns>
		public List<GeogPosition> GCSplitWayPointsTo(GeogPosition toPosition, int numPts = 10)
		{
			List<GeogPosition> waypoints = new List<GeogPosition>();
			double deltaTo = GCDistTo(toPosition);

			// Coincident positions give a single-entry list holding toPosition, since
			// Math.Sin(arcSweep) below would be zero.
			if (deltaTo == 0)
			{
				waypoints.Add(toPosition);
				return waypoints;
			}

			var arcSweep = GeogPosition.AngleAsRadian(deltaTo / GeogPosition.DEGREEStoMINUTES);

			// Spherical linear interpolation: fraction steps from 0 to 1 in numPts steps, so
			// numPts 10 yields 11 positions including both ends, each rebuilt from the blended
			// unit vector (x, y, z).
			for (int i = 0; i <= numPts; i++)
			{
				double fraction = (float)i / (float)numPts;
				double lat1 = GeogPosition.AngleAsRadian(Latitude);
				double lon1 = GeogPosition.AngleAsRadian(Longitude);
				double lat2 = GeogPosition.AngleAsRadian(toPosition.Latitude);
				double lon2 = GeogPosition.AngleAsRadian(toPosition.Longitude);

				double A = Math.Sin((1 - fraction) * arcSweep) / Math.Sin(arcSweep);
				double B = Math.Sin(fraction * arcSweep) / Math.Sin(arcSweep);
				double x = A * Math.Cos(lat1) * Math.Cos(lon1) + B * Math.Cos(lat2) * Math.Cos(lon2);
				double y = A * Math.Cos(lat1) * Math.Sin(lon1) + B * Math.Cos(lat2) * Math.Sin(lon2);
				double z = A * Math.Sin(lat1) + B * Math.Sin(lat2);
				double latR = Math.Atan2(z, Math.Sqrt(x * x + y * y));
				double longR = Math.Atan2(y, x);

				double latD = GeogPosition.RadianAsAngle(latR);
				double longD = GeogPosition.RadianAsAngle(longR);

				GeogPosition ptb = new GeogPosition(latD, longD, true);
				waypoints.Add(ptb);
			}

			return waypoints;
		}

		/// <summary>
		/// Returns the initial great circle course between the start and end positions in degrees.
		/// </summary>
		/// <param name="start">The current great cirlce position</param>
		/// <param name="end">The destination great circle position</param>
		/// <returns></returns>
		public static double GCInitialCourse(GeogPosition start, GeogPosition end)
		{
			var lon1 = start.Longitude * GeogPosition.DEGREEStoRADIANS;
			var lat1 = start.Latitude * GeogPosition.DEGREEStoRADIANS;
			var lon2 = end.Longitude * GeogPosition.DEGREEStoRADIANS;
			var lat2 = end.Latitude * GeogPosition.DEGREEStoRADIANS;

			var y = Math.Sin(lon2 - lon1) * Math.Cos(lat2);
			var x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2);
			var θ = Math.Atan2(y, x);
			// Atan2 returns -180 to 180 degrees and NormalizeAngle360 moves it into [0, 360); from
			// (0,0) to (0,90), y = 1 and x = 0, giving 90.
			var fTC = GeogPosition.NormalizeAngle360(θ * GeogPosition.RADIANStoDEGREES);

			return fTC;
		}

		public static GeogPosition GCDestination(GeogPosition startPosition, double brg, double dist)
		{
			// dist is nautical miles turned into radians through degrees; there is no
			// small-distance shortcut, and the constructor wraps the resulting longitude into
			// [-180, 180).
			var arcSweep = dist / GeogPosition.DEGREEStoMINUTES * GeogPosition.DEGREEStoRADIANS;
			var heading = GeogPosition.DEGREEStoRADIANS * brg;
			var lat1 = GeogPosition.DEGREEStoRADIANS * startPosition.Latitude;
			var lon1 = GeogPosition.DEGREEStoRADIANS * startPosition.Longitude;

			var lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(arcSweep) + Math.Cos(lat1) * Math.Sin(arcSweep) * Math.Cos(heading));
			var lon2 = lon1 + Math.Atan2(Math.Sin(heading) * Math.Sin(arcSweep) * Math.Cos(lat1), Math.Cos(arcSweep) - Math.Sin(lat1) * Math.Sin(lat2));

			var latD = lat2 * GeogPosition.RADIANStoDEGREES;
			var longD = lon2 * GeogPosition.RADIANStoDEGREES;

			return new GeogPosition(latD, longD, true);
		}

		/// <summary>
		/// Central angle in radians, in [0, π], by the spherical law of cosines on the unsigned
		/// DLong difference; identical positions give acos(1) = 0.
		/// </summary>
		public double SphericalCosineLaw(GeogPosition position)
		{
			double deltaLong = GeogPosition.DLong(this.Longitude, position.Longitude) * GeogPosition.DEGREEStoRADIANS;
			double delt = Math.Cos(this.LatAsRad) * Math.Cos(position.LatAsRad) * Math.Cos(deltaLong);
			double dist = Math.Acos((Math.Sin(this.LatAsRad) * Math.Sin(position.LatAsRad)) + delt);
			return dist;
		}

		/// <summary>
		/// Clears the current nearest neighbor position
		/// computed in the NearestNeighbour function
		/// </summary>
		public void ResetNearestNeighbour()
		{
			nearestNeighbour = null;
		}

		/// <summary>
		/// Cache shared by both NearestNeighbour overloads: whichever runs first fills it, and
		/// later calls to either return it without looking at their arguments.
		/// </summary>
		private GeogPosition nearestNeighbour;

		/// <summary>
		/// Finds the closest position GeogPosition object nearest to this GeogPosition
		/// This will store the closest nearestneighbor position
		/// in a local variable nearestNeighbour and thus will retun
		/// nearestNeighbour locally until ResetNearestNeighbour is called.        
		/// </summary>
		/// <param name="geogPositions"></param>
		/// <returns></returns>
		public GeogPosition NearestNeighbour(IEnumerable<GeogPosition> geogPositions)
		{
			// On an empty sequence start is null, RLDistTo(null) returns 0 and nothing iterates,
			// so null is stored, which this check treats as not yet cached.
			if (nearestNeighbour == null)
			{
				// set these to the first nav fix
				// then iterate from there to see
				// if we have something closer
				GeogPosition start = geogPositions.FirstOrDefault();
				GeogPosition nearest = start;
				var dist = this.RLDistTo(start);
				object sync = new object();

				// Distances are computed in parallel and compared under the lock; strict < keeps
				// the first element on a tie with it, while among other equal distances the winner
				// depends on thread scheduling.
				Parallel.ForEach(geogPositions, position =>
			   {

				   var pos = this.RLDistTo(position);

				   lock (sync)
				   {
					   if (pos < dist)
					   {
						   nearest = position;
						   dist = pos;
					   }
				   }
			   });

				nearestNeighbour = nearest;

			}

			return nearestNeighbour;
		}

		public GeogPosition NearestNeighbour(IEnumerable<IRouteGraphLeg> legs)
		{
			if (nearestNeighbour == null)
			{
				// Requires at least one leg, because FirstOrDefault yields null on an empty
				// sequence and its GeogPosition is read directly; the result is the leg's
				// position, not the leg.
				GeogPosition start = legs.FirstOrDefault().GeogPosition;
				GeogPosition nearest = start;
				var dist = this.RLDistTo(start);
				object sync = new object();

				Parallel.ForEach(legs, leg =>
				{
					var pos = this.RLDistTo(leg.GeogPosition);

					lock (sync)
					{
						if (pos < dist)
						{
							nearest = leg.GeogPosition;
							dist = pos;
						}
					}
				});

				nearestNeighbour = nearest;

			}

			return nearestNeighbour;
		}

		public ConcurrentDictionary<double, GeogPosition> NearestNeighbours(IEnumerable<GeogPosition> geogPositions)
		{
			GeogPosition start = geogPositions.FirstOrDefault();
			GeogPosition nearest = start;
			var orderedNearst = new ConcurrentDictionary<double, GeogPosition>();
			var dist = this.RLDistTo(start);

			Parallel.ForEach(geogPositions, position =>
			{
				var pos = this.RLDistTo(position);

				if (pos < dist)
				{
					Interlocked.Exchange(ref nearest, position);
					Interlocked.Exchange(ref dist, pos);
				}
				// Keyed by rhumb distance, so positions at exactly the same distance keep only the
				// first one added; the dictionary has no order, so callers wanting nearest first
				// must sort the keys.
				orderedNearst.TryAdd(pos, position);
			});

			return orderedNearst;
		}

		/// <summary>
		/// Sequential search with the same strict &lt; comparison and no cache; an empty sequence
		/// returns null.
		/// </summary>
		public GeogPosition NearestNeighbourOld(IEnumerable<GeogPosition> geogPositions)
		{
			// set these to the first nav fix
			// then iterate from there to see
			// if we have something closer
			GeogPosition start = geogPositions.FirstOrDefault();
			GeogPosition nearest = start;

			var dist = this.RLDistTo(start);

			foreach (GeogPosition position in geogPositions)
			{
				var pos = this.RLDistTo(position);

				if (pos < dist)
				{
					nearest = position;
					dist = pos;
				}
			}

			return nearest;
		}

		#region Private Methods

        // GREAT CIRCLE METHODS
		private void OffsetAroundGC(double bearing, double arcSweep)
		{
			double rBrg = GeogPosition.AngleAsRadian(bearing);
			var sinLat1 = Math.Sin(this.LatAsRad);
			var cosLat1 = Math.Cos(this.LatAsRad);
			var sinArc = Math.Sin(arcSweep);
			var cosArc = Math.Cos(arcSweep);
			// lat2 is the destination latitude and lon2 the longitude change from Atan2, which is
			// wrapped and added to the current x.
			var lat2 = Math.Asin((sinLat1 * cosArc) + (cosLat1 * sinArc * Math.Cos(rBrg)));
			var lon2 = Math.Atan2(Math.Sin(rBrg) * sinArc * cosLat1, cosArc - (sinLat1 * Math.Sin(lat2)));
			point.x += GeogPosition.NormalizeLongtitude(lon2 * GeogPosition.RADIANStoDEGREES);
			point.y = lat2 * GeogPosition.RADIANStoDEGREES;
		}

		#endregion
		#endregion

		#region NotifyProperties

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event when handlers exist and calls DoUpdate either way, so a latitude change
		/// above the threshold runs OnUpdate three times, once per name.
		/// </summary>
		public void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
			DoUpdate();
		}

		#endregion

		#region Equality Operators

        /// <summary>
        /// Exact comparison of both doubles with no tolerance, so 10.0 and 10.0000000001 are
        /// unequal.
        /// </summary>
        public bool Equals(GeogPosition p)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(p, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, p))
            {
                return true;
            }

            // Return true if the fields match.
            return (this.Latitude == p.Latitude) && (this.Longitude == p.Longitude);
        }

        public override bool Equals(object obj)
		{
			return Equals(obj as GeogPosition);
		}

		/// <summary>
		/// Equal coordinates give equal hashes, as Equals needs. Because Latitude and Longitude are
		/// settable, the hash changes when a position moves, so an instance used as a dictionary
		/// key or set member should not be moved.
		/// </summary>
		public override int GetHashCode()
		{
			var hashX = this.Latitude.GetHashCode();
			return this.Longitude.GetHashCode() + 4096 + hashX;
		}

		public static bool operator ==(GeogPosition lhs, GeogPosition rhs)
		{
			// If both are null, or both are same instance, return true.
			if (System.Object.ReferenceEquals(lhs, null))
			{
				if (System.Object.ReferenceEquals(rhs, null))
				{
					return true;
				}
				return false;
			}
			// Return true if the fields match:
			return lhs.Equals(rhs);
		}

		public static bool operator !=(GeogPosition lhs, GeogPosition rhs)
		{
			return !(lhs == rhs);
        }
        #endregion
    }
}
