/*
 * Holds a single piracy-attack circle and decides when it should be drawn. The test widens the
 * clip box by the circle's radius, so a circle whose centre is off-screen is still drawn when its
 * edge reaches into view. GetVisible also returns copies shifted by 360 degrees west or east when
 * the view crosses the ±180 longitude line. It stores a visibility flag for each point so that
 * changes between calls can be detected.
 */
using System;
using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Drasavo.UI.Utils.LayerProviders
{
	public class PiracyPointCollection : PointCollection
	{
		private double radius;
		private PointCollection.PointVisibility[] pointVisibility;

		/// <summary>
		/// Treats the radius as minutes of arc. For example, a radius of 100 gives about 1.67
		/// degrees of latitude.
		/// </summary>
		public double ClipLatitude
		{
			get
			{
				if (radius == 0)
				{
					return radius;
				}
				return radius / 60.0;
			}
		}

		public PiracyPointCollection(string name, ICollection<TextPoint> points, double radius)
			: base(name, points)
		{
			this.radius = radius;
			// The flags array is sized once, from the point count at construction.
			pointVisibility = new PointCollection.PointVisibility[base.PointCount];
		}

		public override ICollection<TextPoint> GetVisible(Bounds worldClipBox, ref bool visibilityChanged)
		{
			HashSet<TextPoint> visiblePoints = new HashSet<TextPoint>();
			visibilityChanged = false;
			for (int i = 0; i < base.PointCount; i++)
			{
				TextPoint textPoint = base.Points[i];
				// The radius is divided by the cosine of the latitude because degrees of longitude
				// shrink toward the poles. At 60 degrees latitude a radius of 100 gives
				// 100/0.5/60, about 3.33 degrees of half-width.
				double halfWidth = radius / Math.Cos(GeogPosition.AngleAsRadian(textPoint.Latitude)) / 60.0;
				// A point whose circle lies wholly above or below the view is marked None and
				// skipped.
				if ((double)textPoint.Latitude - ClipLatitude > worldClipBox.TopLatitude || (double)textPoint.Latitude + ClipLatitude < worldClipBox.BottomLatitude)
				{
					visibilityChanged |= pointVisibility[i] != PointCollection.PointVisibility.None;
					pointVisibility[i] = PointCollection.PointVisibility.None;
					continue;
				}
				PointCollection.PointVisibility visibility = PointCollection.PointVisibility.None;
				float longitude = textPoint.Longitude;
				if (longitude - halfWidth <= worldClipBox.RightLongitude && longitude + halfWidth >= worldClipBox.LeftLongitude)
				{
					visiblePoints.Add(textPoint);
					visibility |= PointCollection.PointVisibility.Center;
				}
				// Tests the copy 360 degrees west. The next step adds 720, which tests the copy
				// 360 degrees east.
				longitude -= 360f;
				if (longitude - halfWidth <= worldClipBox.RightLongitude && longitude + halfWidth >= worldClipBox.LeftLongitude)
				{
					visiblePoints.Add(textPoint.Clone(0f, -360f));
					visibility |= PointCollection.PointVisibility.West;
				}
				longitude += 720f;
				if (longitude - halfWidth <= worldClipBox.RightLongitude && longitude + halfWidth >= worldClipBox.LeftLongitude)
				{
					visiblePoints.Add(textPoint.Clone(0f, 360f));
					visibility |= PointCollection.PointVisibility.East;
				}
				visibilityChanged |= visibility != pointVisibility[i];
				pointVisibility[i] = visibility;
			}
			// The caller always receives true here, whatever the loop computed.
			visibilityChanged = true;
			return visiblePoints;
		}
	}
}
