/*
 * Draws tropical storm tracks from the world weather storms store whenever Display is true. It
 * also lets a click on a storm marker raise OnStormSelected. Render stores the canvas in a field,
 * and DrawTrack and DrawStormMarker draw on it, so they only work during a render. Each render
 * picks every storm's SelectedTrack as the track nearest the timestamp last passed to
 * HandleCurrentTimestampChange. HandleMapClick hit-tests against those selections, so clicks only
 * find storms selected by an earlier render. Observed tracks are drawn solid and forecast tracks
 * dotted. Points and segments are coloured by maximum sustained wind.
 */
using SkiaSharp;
using SkiaSharp.Views.Desktop;
using Quamero.SkiaUI.GlobeViewer;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Quamero.SkiaUI.S101ENCProvider;

namespace Quamero.GFS.SkiaUI
{
	public class StormWarningsAdorder : AdornerBase
	{
		public static StormWarningsAdorder TheAdorner { get; private set; }

		public GlobePresenter GlobePresenter { get { return presenter; } }

		public OnVisibilityChanged OnVisibilityChanged { get; set; }

		public OnStormSelected OnStormSelected { get; set; }

		bool isDisplayed;

		/// <summary>
		/// Every assignment notifies the listener, even when the value does not change.
		/// </summary>
		public bool Display { get { return isDisplayed; } set { isDisplayed = value; OnVisibilityChanged?.Invoke(value); } }

		string SelectedStormTrackTimestamp;

		/// <summary>
		/// The paints start transparent because DrawTrack sets their colour per point before each
		/// draw.
		/// </summary>
		SKPaint ObservedLinePaint = new SKPaint()
		{
			Color = SKColors.Transparent,
			IsStroke = true,
			StrokeCap = SKStrokeCap.Round,
			StrokeJoin = SKStrokeJoin.Round,
			StrokeWidth = Width,
			IsAntialias = true,
			PathEffect = null
		};

		SKPaint ForecastLinePaint = new SKPaint()
		{
			Color = SKColors.Transparent,
			IsStroke = true,
			StrokeCap = SKStrokeCap.Round,
			StrokeJoin = SKStrokeJoin.Round,
			StrokeWidth = Width,
			IsAntialias = true,
			PathEffect =  new SKPathEffects(Width).Dot
		};

		SKPaint PointPaint = new SKPaint()
		{
			Color = SKColors.Transparent,
			StrokeWidth = Width,
			IsAntialias = true,
			IsStroke = false
		};

		private GlobePresenter presenter;

		public StormWarningsAdorder(GlobePresenter presenter) : base(presenter)
		{
			TheAdorner = this;
			this.presenter = presenter;
		}

		private SKCanvas canvas;
		public override void Render(SKCanvas drawingContext)
		{
			if (!Display) return;

			this.canvas = drawingContext;

			DisplayStorms();
		}

		public void HandleMapClick(IList<object> args)
		{
			if (!Display) return;

			var stormsStore = WorldWeather.Singleton.StormsStore;

			if (stormsStore == null) return;

			var hitPoint = GlobePresenter.HitTestPoint;
			foreach (var storm in stormsStore.Storms)
			{
				if (storm.SelectedTrack == null) continue;

				var point = GetPoint((double)storm.SelectedTrack.Lon, (double)storm.SelectedTrack.Lat);

				// Uses the same square size as DrawStormMarker, so the clickable area matches the
				// drawn marker. Every storm whose square contains the point raises the event, so
				// overlapping markers each fire.
				int size = (int)Math.Round(Width * 8);
				
				var x = point.X - size / 2;
				var y = point.Y - size / 2;

				var rect = new SKRect(x, y, x + size, y + size);

				if (rect.Contains(hitPoint.X, hitPoint.Y))
				{
					OnStormSelected?.Invoke(storm);
				}
			}
		}

		public void HandleCurrentTimestampChange(CurrentTimestamp timestamp)
		{
			SelectedStormTrackTimestamp = timestamp.Timestamp;
		}

		private void DisplayStorms()
		{
			var stormsStore = WorldWeather.Singleton.StormsStore;
			if (stormsStore ==  null) return;

			foreach (var storm in stormsStore.Storms)
			{
				DrawTrack(storm.ObservedTracks, ObservedLinePaint);
				DrawTrack(storm.ForecastTracks, ForecastLinePaint);

				// Without a parseable timestamp, SelectedTrack keeps whatever an earlier render
				// chose.
				if (SelectedStormTrackTimestamp != null && DateTime.TryParse(SelectedStormTrackTimestamp, out var selectedTimestamp))
				{
					var timestamp = WorldWeather.Singleton.Store.FindClosestTimestamp(selectedTimestamp, storm.Timestamps.ToArray());
					// Times are compared after formatting both to WorldWeather.DateTimeFormat, so
					// they only need to match at that format's precision. Unparseable track times
					// never match, and no match leaves SelectedTrack null.
					var track = storm.Tracks.Find(t => DateTime.TryParse(t.Time, out var dt) ? dt.ToString(WorldWeather.DateTimeFormat) == timestamp.ToString(WorldWeather.DateTimeFormat) : false);

					storm.SelectedTrack = track;
				}

				if (storm.CurrentTrack != null && storm.ClosestForecast != null)
				{
					var observed = GetPoint((double)storm.CurrentTrack.Lon, (double)storm.CurrentTrack.Lat);
					var forecast = GetPoint((double)storm.ClosestForecast.Lon, (double)storm.ClosestForecast.Lat);
					// Bridges the last observed position to the forecast. ForecastLinePaint still
					// carries the colour of the last point drawn.
					DrawLine(canvas, observed, forecast, ForecastLinePaint);
				}

				if (storm.SelectedTrack != null)
				{
					var selectedTrackPoint = GetPoint((double)storm.SelectedTrack.Lon, (double)storm.SelectedTrack.Lat);

					DrawStormMarker(storm.Name, selectedTrackPoint);
				}
			}
		}

		void DrawTrack(List<ITrack> tracks, SKPaint linePaint)
		{
			SKPoint? previousPoint = null;
			foreach (var track in tracks)
			{
				var point = GetPoint((double)track.Lon, (double)track.Lat);

				// A missing wind value counts as 0 and falls in the first band.
				var colour = GetWindSpeedColour(track.MaxSustainedWind.GetValueOrDefault());

				PointPaint.Color = colour;
				canvas.DrawCircle(point, PointPaint.StrokeWidth, PointPaint);

				if (previousPoint == null)
				{
					previousPoint = point;
					continue;
				}

				// Each segment takes the colour of its end point. The first point only gets a
				// circle, because it has no predecessor.
				linePaint.Color = colour;
				DrawLine(canvas, previousPoint.Value, point, linePaint);
				previousPoint = point;
			}
		}

		private static void DrawLine(SKCanvas canvas, SKPoint A, SKPoint B, SKPaint paint)
		{
			using (var path = new SKPath())
			{
				path.MoveTo(A);
				path.LineTo(B);
				canvas.DrawPath(path, paint);
			}
		}

		private static SKColor GetWindSpeedColour(double speed)
		{
			// Bands are upper-inclusive, e.g. 50 falls in the fifth band (over 40, up to 75).
			// Speeds above 155 come back transparent and are drawn invisibly.
			if (speed <= 01) return SKColor.Parse("#2D00F7");
			if (speed <= 12) return SKColor.Parse("#6A00F4");
			if (speed <= 24) return SKColor.Parse("#8900F2");
			if (speed <= 40) return SKColor.Parse("#A100F2");
			if (speed <= 75) return SKColor.Parse("#B100E8");
			if (speed <= 95) return SKColor.Parse("#BC00DD");
			if (speed <= 110) return SKColor.Parse("#D100D1");
			if (speed <= 130) return SKColor.Parse("#DB00B6");
			if (speed <= 155) return SKColor.Parse("#E500A4");

			return SKColors.Transparent;
		}

		/// <summary>
		/// Static initialisers run before any instance exists, so the paint initialisers above can
		/// read this value.
		/// </summary>
		private static float Width = 1.2f * SkiaSymbol.ScaleFactor;

		private SKPoint GetPoint(double longitude, double latitude)
		{
			var gpoint = new Drasavo.IO.Spatial.GPoint(longitude, latitude);
			var point = GISView.GetPixelPoint(gpoint);
			return Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(point);
		}

		private void DrawStormMarker(string name, SKPoint point)
		{
			var a = this.GetType().GetTypeInfo().Assembly;
			// The embedded image is located and decoded on every call. Single throws unless
			// exactly one resource name ends with this suffix.
			string resourceName = a.GetManifestResourceNames()
				.Single(str => str.EndsWith("storm-shadow.png"));

			using Stream stream = a.GetManifestResourceStream(resourceName);
			using SKBitmap originalBitmap = SKBitmap.Decode(stream);

			int size = (int)Math.Round(Width * 8);
			using var scaledBitmap = new SKBitmap(new SKImageInfo(size, size));
			originalBitmap.ScalePixels(scaledBitmap, new SKSamplingOptions(SKCubicResampler.Mitchell));

			var x = point.X - scaledBitmap.Width / 2;
			var y = point.Y - scaledBitmap.Height / 2;

			canvas.DrawBitmap(scaledBitmap, new SKPoint(x, y));

			using var paint = new SKPaint();
			paint.IsAntialias = true;

			using var font = new SKFont();
			font.Size = size / 2;

			var posX = point.X;
			// The marker is centred on the point, so the name's baseline sits a full marker height
			// plus 4 pixels below the centre.
			var posY = point.Y + scaledBitmap.Height + 4;
			canvas.DrawText(name, posX, posY, SKTextAlign.Center, font, paint);
		}
	}
}
