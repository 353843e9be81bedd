/*
 * Holds one reading at a latitude and longitude, with grid indexes, a running number and a cell
 * name set by callers, and can build a rectangle centred on that position.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Quamero.Data.S100
{
	public class S100Reading
	{
		public S100Reading()
		{
		}

		public int ix { get; set; }

		public int iy { get; set; }

		public int i { get; set; }

		public GBounds GBounds { get; private set; }

		public GeogPosition GeogPosition { get; set; }

		public string CellName;
		public S100Reading(float latitude, float longintude)
		{
			GeogPosition = new GeogPosition(latitude, longintude, true);
		}
		/// <summary>
		/// Centres a dx by dy box on the position: with x 10 and dx 2, left is 9 and right is 11,
		/// and top is the position's y minus half of dy, so top holds the smaller y.
		/// </summary>
		public void SetExtent(double dx, double dy)
		{
			double l = GeogPosition.Point.x - dx / 2;
			double r = GeogPosition.Point.x + dx / 2;
			double t = GeogPosition.Point.y - dy / 2;
			double b = GeogPosition.Point.y + dy / 2;
			this.GBounds = new GBounds(l, t, r, b);
		}

	}

	public class ENCSpotSounding : S100Reading
	{
		public ENCSpotSounding()
		{
		}
	}
}
