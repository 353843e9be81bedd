/*
 * Stores a geographic extent as one GBounds rectangle. Its east and west longitudes map to right
 * and left, and its north and south latitudes map to top and bottom. Read and Write use the same
 * order, right, top, bottom, left, so a record written by one is read back by the other. The
 * extent can also be built from a line string or from bounds, and GetLineString gives it back as a
 * closed ring. DoUpdate invokes the OnUpdate callback when one is set.
 */
using Drasavo.IO.Spatial;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace Quamero.Data.S100
{
	public class S100_Extent : IDBItem
	{
		/// <summary>
		/// Must consume the four doubles in exactly the order Write emits them.
		/// </summary>
		public void Read(BinaryReader r)
		{
			this.bounds.right = r.ReadDouble();
			this.bounds.top = r.ReadDouble();
			this.bounds.bottom = r.ReadDouble();
			this.bounds.left = r.ReadDouble();
		}

		private GBounds bounds = new GBounds();
		/// <summary>
		/// 东经
		/// </summary>
		public double eastBoundLongitude
		{
			get
			{
				return bounds.right;
			}
			set
			{
				bounds.right = value;
			}
		}

		/// <summary>
		/// 西经
		/// </summary>
		public double westBoundLongitude
		{
			get
			{
				return bounds.left;
			}
			set
			{
				bounds.left = value;
			}
		}

		/// <summary>
		///  北纬
		/// </summary>
		public double northBoundLatitude
		{
			get
			{
				return bounds.top;
			}
			set
			{
				bounds.top = value;
			}
		}

		/// <summary>
		/// 南纬
		/// </summary>
		public double southBoundLatitude
		{
			get
			{
				return bounds.bottom;
			}
			set
			{
				bounds.bottom = value;
			}
		}

		public void Write(BinaryWriter w)
		{
			w.Write(this.bounds.right);
			w.Write(this.bounds.top);
			w.Write(this.bounds.bottom);
			w.Write(this.bounds.left);

		}

		/// <summary>
		/// Swaps each parsed point: its y becomes the longitude-side x and its x the latitude-side
		/// y. The first point sets all four sides and each later point widens them. An empty string
		/// returns a fresh extent unchanged.
		/// </summary>
		public static S100_Extent CreateFromLineString(string linesString)
		{
			S100_Extent ext = new S100_Extent();
			var points = GPoint.CreatePointsFromLineString(linesString);
			for (int i = 0; i < points.Count; i++)
			{
				var x = points[i].y;
				var y = points[i].x;
				if (i == 0)
				{
					ext.bounds.left = x;
					ext.bounds.top = y;
					ext.bounds.right = x;
					ext.bounds.bottom = y;
				}
				else
				{
					if (y < ext.bounds.bottom) ext.bounds.bottom = y;
					else if (y > ext.bounds.top) ext.bounds.top = y;
					if (x < ext.bounds.left) ext.bounds.left = x;
					else if (x > ext.bounds.right) ext.bounds.right = x;
				}
			}
			return ext;
		}

		public string GetLineString()
		{
			StringBuilder sb = new StringBuilder();
			// The flag chooses whether pairs are written as latitude then longitude or as
			// longitude then latitude. The ring always repeats its first corner to close, giving
			// five pairs, and each value is rounded to four decimals, so 116.5573055 becomes
			// "116.5573".
			if (GPoint.LinestringFormatLatLong)
			{
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.top, bounds.left);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.top, bounds.right);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.bottom, bounds.right);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.bottom, bounds.left);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.top, bounds.left);
			}
			else
			{
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.left, bounds.top);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.right, bounds.top);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.right, bounds.bottom);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.left, bounds.bottom);
				sb.AppendFormat(CultureInfo.InvariantCulture, "{0:F4} {1:F4} ", bounds.left, bounds.top);
			}


			// Removes the space left after the fifth pair.
			return sb.ToString().TrimEnd(" ".ToCharArray());
		}
		/// <summary>
		/// Copies the four side values into the new extent's own bounds rather than keeping the
		/// passed object.
		/// </summary>
		public static S100_Extent Create(GBounds bounds)
		{
			S100_Extent extent = new S100_Extent();
			extent.bounds.left = bounds.left;
			extent.bounds.bottom = bounds.bottom;
			extent.bounds.right = bounds.right;
			extent.bounds.top = bounds.top;
			return extent;
		}

		public GBounds GBounds
		{
			get { return bounds; }
		}
		public Action OnUpdate { get; set; }
		public void DoUpdate()
		{
			OnUpdate?.Invoke();
		}
	}
}
