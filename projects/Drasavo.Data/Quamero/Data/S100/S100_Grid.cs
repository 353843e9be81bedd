using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Xml.Serialization;

namespace Quamero.Data.S100
{
	/// <summary>
	/// A regular grid anchored at origin with NX by NY cells of size Dx by Dy.
	/// </summary>
	public class S100_Grid : S100_Extent, ICellDataModel
	{
		public GM_Point origin;
		public int dimension;
		public string axisNames;
		public int NX;
		public int NY;
		public double Dx;
		public double Dy;

		/// <summary>
		/// 根据输入的经纬度取网格索引 ix iy。
		/// </summary>
		/// <param name="lat">纬度.</param>
		/// <param name="lon">经度 Longitude.</param>
		/// <returns>The indeces for.</returns>
		public (int ix, int iy) GetIndecesFor(double lon, double lat)
		{
			// Truncation toward zero maps points just below or left of the origin (-1 < offset/Dx
			// < 0) to cell 0, not -1. Dx and Dy must be non-zero.
			int ix = (int)((lon - origin.X) / Dx);
			int iy = (int)((lat - origin.Y) / Dy);
			if (ix < 0 || iy < 0 || ix >= NX || iy >= NY)
			{
				return (-1, -1);
			}
			return (ix, iy);
		}

		/// <summary>
		/// 根据输入的 ix iy 取经纬度。
		/// </summary>
		/// <param name="ix">The ix.</param>
		/// <param name="iy">The iy.</param>
		/// <returns>(System.Double lon, System.Double lat).</returns>
		public (double lon, double lat) GetLatLongFor(int ix, int iy)
		{
			double lon = (double)(origin.X + Dx * ix);
			double lat = (double)(origin.Y + Dy * iy);

			return (lon, lat);
		}

		/// <summary>
		/// 根据序号取网格索引 ix iy。
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>(System.Int32 ix, System.Int32 iy).</returns>
		public (int ix, int iy) GetIndecesFor(int index)
		{
			int count = 0;
			for (int y = 0; y < this.NY; y++)
			{
				for (int x = 0; x < this.NX; x++)
				{
					if (count == index)
						return (x, y);
					count++;
				}
			}
			return (-1, -1);
		}

		/// <summary>
		/// Get geographic bounds.
		/// </summary>
		public GBounds GetBounds()
		{
			var startL = GetLatLongFor(0, 0);
			var from_lon = startL.lon;
			var from_lat = startL.lat;

			// Uses (NX, NY), the far edge one cell past the last index, so the box covers whole
			// cells. For example, origin 0, Dx 0.5, NX 4 gives longitude 0 to 2.
			var endL = GetLatLongFor(NX, NY);
			var to_lon = endL.lon;
			var to_lat = endL.lat;


			// topY takes the smaller latitude, which follows the GBounds convention of y growing
			// downward that is also used by SetExtent.
			var topY = Math.Min(from_lat, to_lat);
			var buttomY = Math.Max(from_lat, to_lat);

			return new GBounds(from_lon, topY, to_lon, buttomY);
		}


		public virtual void Clear()
		{

		}
	}
}
