/*
 * Draws weather layers for a selected GRIB forecast over the globe view and answers weather
 * queries at a position. Render keeps the canvas for the private drawing helpers. Then, when
 * showing and a forecast is selected, it draws each enabled image layer from a webp named by layer
 * and forecast time, stretched over the globe and blurred, and finishes with pressure contours.
 * Pressure contours take labels from a contour file beside the store's GRIB file when one exists,
 * and contour lines are always computed from the world pressure grid with Conrec; those segments
 * reach the canvas only through OnGetPixelPoint. Each layer setter requests a redraw.
 * GetWeatherReadingsAtTime builds six readings from WorldWeather at one timestamp.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quamero.GFS;
using Quamero.GlobeViewer.GlobeView;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.GFS;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;
using Tortedex.GribCS.Grib2;

namespace Quamero.GFS.SkiaUI
{
	public class WeatherAdorner : AdornerBase, IQueryWeatherReadings
	{
		/// <summary>
		/// Static and writable; SwellAnimationAdorner.IsEnabled also checks the view scale against
		/// this value.
		/// </summary>
		public static int MinDisplayScale = 50_000;

		/// <summary>
		/// Read only by PlotLine; while it is null, Conrec segments are not drawn.
		/// </summary>
		public Func<System.Numerics.Vector2, System.Numerics.Vector2> OnGetPixelPoint;

		/// <summary>
		/// Set by each constructor call to the most recently built instance.
		/// </summary>
		public static WeatherAdorner TheAdorner { get; private set; }
		public string WorkingFolder { get; set; }
		public Grib2Record SelectedForecast { get; set; }

		private GlobePresenter presenter;
		private bool isShowing;
		private bool displayRainLayer;
		private bool displayPressureLayer;
		private bool displaySwellLayer;
		private bool displayTemperatureLayer;
		private bool displayWindLayer;
		/// <summary>
		/// Holds the canvas from the latest Render; the drawing helpers use it, so they can draw
		/// only after a Render.
		/// </summary>
		private SKCanvas canvas;
		/// <summary>
		/// Holds the level z of the most recently plotted Conrec segment.
		/// </summary>
		private double currentContour;

		public WeatherAdorner(GlobePresenter presenter) : base(presenter)
		{
			this.presenter = presenter;
			TheAdorner = this;
		}

		public GlobePresenter GlobePresenter => presenter;

		public override void Render(SKCanvas drawingContext)
		{
			canvas = drawingContext;
			if (IsShowing)
			{
				// ForecastTime is passed as an int below, so this returns only when no forecast is
				// selected.
				if (SelectedForecast?.PDS.ForecastTime == null)
					return;

				// Layers draw in the order rain, swell, temperature, wind, then pressure on top;
				// for forecast time 6 the rain image is Images/rain_6.webp under WorkingFolder.
				if (displayRainLayer)
					DisplayWeatherOverlay(Path.Combine(WorkingFolder, "Images",
						$"rain_{SelectedForecast.PDS.ForecastTime}.webp"));
				if (displaySwellLayer)
					DisplayWeatherOverlay(Path.Combine(WorkingFolder, "Images",
						$"swell_{SelectedForecast.PDS.ForecastTime}.webp"));
				if (displayTemperatureLayer)
					DisplayWeatherOverlay(Path.Combine(WorkingFolder, "Images",
						$"temperature_{SelectedForecast.PDS.ForecastTime}.webp"));
				if (displayWindLayer)
					DisplayWeatherOverlay(Path.Combine(WorkingFolder, "Images",
						$"wind_{SelectedForecast.PDS.ForecastTime}.webp"));
				if (displayPressureLayer)
					DisplayPressureContours(SelectedForecast.PDS.ForecastTime);
			}
		}

		public GetWayPointPresenter OnGetWayPointPresenter { get; set; }

		public bool IsShowing
		{
			// A view scale of 40,000 hides the layers even with the flag set, since it is below
			// 50,000.
			get { return isShowing && GISView.ViewScale >= MinDisplayScale; }
			set { isShowing = value; }
		}

		public bool DisplayRainLayer
		{
			get => displayRainLayer;
			set
			{
				displayRainLayer = value;
				InvalidateVisual();
			}
		}

		public bool DisplayPressureLayer
		{
			get => displayPressureLayer;
			set
			{
				displayPressureLayer = value;
				InvalidateVisual();
			}
		}

		public bool DisplaySwellLayer
		{
			get => displaySwellLayer;
			set
			{
                displaySwellLayer = value;
                InvalidateVisual();
            }
        }

        public bool DisplayTemperatureLayer
		{
			get { return displayTemperatureLayer; }
			set { displayTemperatureLayer = value; InvalidateVisual(); }
		}

		public bool DisplayWindLayer
		{
			get { return displayWindLayer; }
			set { displayWindLayer = value; InvalidateVisual(); }
		}

		public void Clear()
		{
			SelectedForecast = null;
			DisplayPressureLayer = false;
			DisplayRainLayer = false;
			DisplaySwellLayer = false;
			DisplayTemperatureLayer = false;
			DisplayWindLayer = false;
            // Each setter above already invalidates; this call also covers the cleared
            // SelectedForecast.
            InvalidateVisual();
		}

		/// <summary>
		/// Returns the position of the selected forecast time in the store's Timestamps enumeration
		/// order, or -1 when nothing is selected or no value matches.
		/// </summary>
		public int IndexOfSelectedForecast()
		{
            if (SelectedForecast == null)
                return -1;

			int x = 0;
			foreach (var keyValuePair in WorldWeather.Singleton.Store.Timestamps)
			{
				if (keyValuePair.Value == SelectedForecast.PDS.ForecastTime)
					return x;
				x++;
			}

			return -1;
		}

		public IEnumerable<IWeatherReading> GetWeatherReadingsAtTime(GeogPosition position, DateTime dateTime)
		{
            if (!WorldWeather.Singleton.Store.HasData)
                return null;

			float longitude = (float)position.Longitude;
			float latitude = (float)position.Latitude;
			// When no key equals dateTime, the default pair is passed on to GetWeatherAtTimestamp.
			var timestamp = WorldWeather.Singleton.Store.Timestamps.FirstOrDefault(t => t.Key == dateTime);
			var weatherAtLocationTime =
				WorldWeather.Singleton.GetWeatherAtTimestamp(longitude, latitude, timestamp, null, null);

			var readings = new List<IWeatherReading>();
			readings.Add(new WindReading(latitude, longitude)
			{
				Direction = weatherAtLocationTime.Wind.Direction, Speed = weatherAtLocationTime.Wind.Speed
			});
			// Rain is divided by 100000, so a raw 250000 becomes 2.5.
			readings.Add(new RainReading(latitude, longitude)
			{
				Value = weatherAtLocationTime.Rain.Value / 100000d
			});
			// Adds 273 to the temperature, so 15 becomes 288.
			readings.Add(new TemperatureReading(latitude, longitude)
			{
				Value = weatherAtLocationTime.Temperature.Value + 273
			});
			readings.Add(new PressureReading(latitude, longitude)
			{
				Value = weatherAtLocationTime.Pressure.Value
			});
			readings.Add(new SignficantHeightReading(latitude, longitude)
			{
				Value = weatherAtLocationTime.Swell.Height
			});
			readings.Add(new SwellDirReading(latitude, longitude)
			{
				Value = weatherAtLocationTime.Swell.Direction
			});

			return readings;
		}

		public IEnumerable<IWeatherReading> GetWeatherReadings(GeogPosition atPosition)
		{
			// Always empty; only the time-based query returns readings.
			return Enumerable.Empty<IWeatherReading>();
		}

		private void DisplayWeatherOverlay(String imagePath)
		{
            if (!File.Exists(imagePath))
                return;

            using SKBitmap image = SKBitmap.Decode(imagePath);
            if (image == null)
                return;

			// The image corners map to longitude -180, latitude 85 and longitude 180, latitude
			// -85, so the whole image stretches over that pixel rectangle.
			var t = PointAdapter.Convert(GISView.GetPixelPoint(new GPoint(-180, 85)));
            var u = PointAdapter.Convert(GISView.GetPixelPoint(new GPoint(180, -85)));

			var rect = new SKRect(t.X, t.Y, u.X, u.Y);

            using var filter = SKImageFilter.CreateBlur(3f, 3f);
            using var paint = new SKPaint() { ImageFilter = filter };

            canvas.DrawBitmap(image, rect, paint);
        }

        private void DisplayPressureContours(int timestamp)
		{
			// Does the animation contour file exist? then display coutour from that
			string contourPath = GetContourName("Pressure");
			// An empty path from GetContourName fails this check, so the file labels are skipped
			// when no forecast is selected; the grid contours below are computed either way.
			if (File.Exists(contourPath))
			{
				ContourReader reader = new ContourReader();
				List<WeatherContour> contours = reader.Read(contourPath);
				if (contours != null)
				{
                    foreach (var contour in contours)
                        PlotPressureContour(contour);
                }
			}

			int cols = WorldWeather.DATA_COLS;
			int rows = WorldWeather.DATA_ROWS;
			int index = 0;

			// Index runs row by row, so index = row * cols + col; gridX[col] and gridY[row] are
			// rewritten on every pass with the coordinates of that index.
			float[] values = WorldWeather.Singleton.GetWorldPressureData(timestamp);

			PressureData data = new PressureData(cols, rows);
			for (int row = 0; row < rows; row++)
			{
				for (int col = 0; col < cols; col++)
				{
					var coords = WorldWeather.Singleton.GetLonLatFromIndex(index);
					var lon = coords.Item1;
					var lat = coords.Item2;
					data.gridX[col] = lon;
					data.gridY[row] = lat;
					data.readings[col, row] = values[index];
					new PressureReading((float)lat, (float)lon).Value = values[index];
					index++;
				}
			}

			// Conrec calls the segment overload of PlotPressureContour once for each segment it
			// finds at each of the GetContours levels.
			Conrec.Contour(data.readings, data.gridX, data.gridY, GetContours(),
				new Conrec.RendererDelegate(PlotPressureContour));
		}

		public double[] GetContours()
		{
			// Contour-file labels show the value divided by 100, so a level of 101200 appears as
			// 1012.
			return new double[]
			{
				96000, 96400, 96800, 97200, 97600, 98000, 98400, 98800, 99600, 100000, 100400, 100800, 101200, 101600,
				102000, 102400, 102800, 103200, 103600, 104000, 104400, 104800
			};
		}

        private void PlotPressureContour(double x1, double y1, double x2, double y2, double z)
        {
            // Conrec's y is the latitude and x the longitude, since gridY holds latitudes and
            // gridX longitudes.
            GeogPosition p1 = new GeogPosition(y1, x1, true);
            GeogPosition p2 = new GeogPosition(y2, x2, true);

            // Cloned so that the stroke settings do not alter the brush that BrushProvider
            // returns.
            var paint = AdornerHelper.BrushProvider(S52Brush.RESBL.ToString(), 0).Clone();
            paint.IsStroke = true;
            paint.StrokeJoin = SKStrokeJoin.Round;
            PlotLine(paint, p1, p2, 0);

            currentContour = z;
        }

        private void PlotPressureContour(WeatherContour contour)
        {
			try
			{
                LineBuilder gpath = new();
                foreach (var p in contour.Line)
					gpath.AddPoint(p.Latitude, p.Longitude);
				// The label sits at the polyline's run-length midpoint, moved right and up by
				// TextOffset.
				var mid = AdornerHelper.GetRunLengthMidpoint(gpath.ToPolyline());
				var point = GlobePresenter.GetPixelPoint(new GPoint(mid.Longitude, mid.Latitude));
				point.X += AdornerHelper.TextOffset;
				point.Y -= AdornerHelper.TextOffset;

				SKPaint paint = AdornerHelper.BrushProvider.Invoke(S52Brush.RESBL.ToString(), 0);
				SKTextBlob bitmap = AdornerHelper.GetFormattedText($"{contour.Value / 100}", 10, "Arial");
				canvas.DrawText(bitmap, point.X, point.Y, paint);
            }
			catch(Exception ex)
			{
				// Any failure is handed to ExceptionHandler and only this contour's label is
				// skipped.
				new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Builds the GRIB file path without its extension, then the reference date as yyyyMMdd,
		/// the forecast time padded to two digits (6 becomes 06), the name and .jwf; returns an
		/// empty string with no forecast.
		/// </summary>
		private string GetContourName(string name)
        {
            if (SelectedForecast == null)
                return string.Empty;

			var timestamp = SelectedForecast.PDS.ForecastTime;
            var refTime = SelectedForecast.ID.RefTime;
			var sinkGribPath = WorldWeather.Singleton.Store.GribFile;
			string ext = Path.GetExtension(sinkGribPath);
			return
				$"{sinkGribPath.Substring(0, sinkGribPath.Length - ext.Length)}{refTime.ToString("yyyyMMdd")}{timestamp:00}{name}.jwf";
		}

		private void PlotLine(SKPaint paint, GeogPosition from, GeogPosition to, float longOffset)
		{
            // longOffset shifts both longitudes; the only caller here passes 0.
            var x = new GPoint(from.Longitude + longOffset, from.Latitude);
            var y = new GPoint(to.Longitude + longOffset, to.Latitude);

            // Nothing is drawn while GISView or OnGetPixelPoint is null.
            if (GISView != null && OnGetPixelPoint != null)
            {
                var fromPixel = PointAdapter.Convert(OnGetPixelPoint(x.ToVector2()));
                var toPixel = PointAdapter.Convert(OnGetPixelPoint(y.ToVector2()));

                using var path = new SKPath();
                path.MoveTo(fromPixel);
                path.LineTo(toPixel);

                canvas.DrawPath(path, paint);
            }
        }
    }
}
