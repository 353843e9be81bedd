/*
 * Serves map tiles cut from one pre-rendered world image per weather type and forecast timestamp.
 * The timestamp is resolved once in the constructor from the date-time string through the weather
 * store. GetSourceImagePath builds the image path under the working folder's Images directory.
 * GetTile cuts the tile's square out of that image, rescales it to 256×256 and encodes it as WebP.
 * Any failure yields null instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.GFS;
using SkiaSharp;
using Drasavo.Data.General;

namespace Quamero.GFS.SkiaUI
{
    public class SlippyTileProvider
    {
		public GribManager GribManager { get; set; }

		public WeatherAdorner WeatherAdorner { get; set; }

		public WeatherDataType WeatherDataType { get; set; }

		/// <summary>
		/// -1 marks an unresolved timestamp, which makes GetSourceImagePath return an empty path
		/// and GetTile return null.
		/// </summary>
		public int Timestamp { get; set; } = -1;
		
		public string WorkingFolder { get; set; }

		int tileSize = 256;
		public SlippyTileProvider(WeatherDataType dataType, string datetime)
		{
			var timestamp = WorldWeather.Singleton.Store.FindTimestamp(datetime);
			Timestamp = timestamp?.NumericValue ?? -1;
			this.WeatherDataType = dataType;
			this.WorkingFolder = WorldWeather.WorkingFolder;
		}

		public byte[] GetTile(int z, int x, int y)
		{
			try
			{
				var sourceImagePath = GetSourceImagePath();
				if (string.IsNullOrEmpty(sourceImagePath) || !File.Exists(sourceImagePath))
				{
					Console.WriteLine("Source image not found, path: "+sourceImagePath);
					return null;
				}

				var tileImage = GetTileFromSourceImage(sourceImagePath, z, x, y);
				var resizedTileImage = ResizeImage(tileImage, tileSize, tileSize);

				// WebP at quality 90. The result is the raw encoded bytes returned to the caller.
				var tileData = resizedTileImage.Encode(SKEncodedImageFormat.Webp, 90);

				return tileData.ToArray();
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error occurred in GetTile: "+ex.Message);
				new ExceptionHandler(ex);
				return null;
			}
		}

	
		public SKImage GetTileFromSourceImage(string weatherImagePath, int z, int x, int y)
		{
			// Here tileSize is the number of tiles per side at zoom z, not pixels.
			double tileSize = Math.Pow(2, z);

			try
			{
				using (var weatherImage = SKImage.FromEncodedData(weatherImagePath))
				{
					var subTileSize = weatherImage.Info.Width / tileSize;
					// Both axes step by the width-derived size. E.g. a 4096-pixel-wide image at
					// z=2 gives 4 tiles per side of 1024 pixels. Tile x=1, y=2 is then the
					// rectangle from (1024, 2048) to (2048, 3072).
					var rect = new SKRectI((int)(x * subTileSize), (int)(y * subTileSize), (int)(x * subTileSize + subTileSize), (int)(y * subTileSize + subTileSize));
					return weatherImage.Subset(rect);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error occurred in GetTileFromSourceImage: "+ex.Message);
				new ExceptionHandler(ex);
			}

			return null;
			
		}

		private string GetSourceImagePath()
		{
			if (Timestamp == -1)
				return "";

			switch (this.WeatherDataType)
			{
				case WeatherDataType.Rain:
					// Types other than rain, temperature and swell have no image and fall to the
					// empty path.
					return Path.Combine(WorkingFolder, "Images", $"rain_{Timestamp}.webp");
				case WeatherDataType.Temperature:
					return Path.Combine(WorkingFolder, "Images", $"temperature_{Timestamp}.webp");
				case WeatherDataType.Swell:
					return Path.Combine(WorkingFolder, "Images", $"swell_{Timestamp}.webp");
				default:
					return "";
			}
		}

		/// <summary>
		/// Stretches the whole image into width×height with Mitchell cubic sampling. The aspect
		/// ratio is not preserved.
		/// </summary>
		public static SKImage ResizeImage(SKImage image, int width, int height)
		{
			using var surface = SKSurface.Create(new SKImageInfo(width, height));
			var canvas = surface.Canvas;
			var sampling = new SKSamplingOptions(SKCubicResampler.Mitchell);
			// Draw the original image onto the new surface at the desired dimensions
			canvas.DrawImage(image, new SKRect(0, 0, width, height), sampling);
			// Get the resized image
			return surface.Snapshot();
		}
	}
}
