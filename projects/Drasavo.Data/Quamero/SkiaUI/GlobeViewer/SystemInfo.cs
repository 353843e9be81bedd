/*
 * Holds monitor settings and converts between millimetres, metres and screen pixels at the
 * display's real scale. Constructing with a working folder loads SystemInfo/SystemInfo.json under
 * that folder, or writes the defaults there if loading fails, then becomes the shared Primary
 * instance. Both constructors derive the pixels-per-millimetre scale once from the monitor width
 * and resolution, and push PenWidthScaleFactor into MediaConverter.
 */
using Drasavo.Data.General;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.IO;
using System.Reflection;

namespace Quamero.SkiaUI.GlobeViewer
{
	/// <summary>
	/// This class is used to store current monitor settings.
	/// Monitor Width and Horizontal Resolution ect
	/// This is variable is used to calculate real world sizes from physical meansurements
	/// </summary>
	public class SystemInfo
	{
		#region Instance fields and properties

		/// <summary>
		/// Pixels per millimetre, set only in the constructors, so later changes to the monitor
		/// properties do not affect the conversion methods.
		/// </summary>
		private double mmToPixelsScale = default(double);

		#endregion

		#region Static Properties and Fields

		private static SystemInfo primary = null;

		public static SystemInfo Primary
		{
			get
			{
				// Created lazily with default settings unless the folder constructor has already
				// assigned it.
				if (primary == null)
				{
					primary = new SystemInfo();
				}

				return primary;
			}
		}

		#endregion

		#region Properties

		public double InchToMM { get; set; } = 25.4;

		public double MonitorWidth { get; set; } = 531.36;// mm

		public double MonitorHorizontalResolution { get; set; } = 1920;// pixels

		public double PenWidthScaleFactor { get; set; } = 1;

		#endregion

		#region Constructors

		public SystemInfo()
		{
			// GetScreenDPI times 25.4 divided by 25.4 reduces to 1920 / 531.36, about 3.61 pixels
			// per millimetre with the defaults.
			mmToPixelsScale = GetScreenDPI() / InchToMM;

			MediaConverter.PenWidthScaleFactor = (float)PenWidthScaleFactor;
		}

		public SystemInfo(string workingFolder)
		{
			WorkingFolder = workingFolder;
			// Loading comes before the scale calculation so that monitor values read from the file
			// are used.
			if (!LoadFromFile())
				Save();

			mmToPixelsScale = GetScreenDPI() / InchToMM;

			MediaConverter.PenWidthScaleFactor = (float)PenWidthScaleFactor;

			primary = this;
		}
		#endregion

		#region Conversions
		public double MMToPixel(double mm = 1)
		{
			return mm * mmToPixelsScale;
		}

		public double MetresToPixels(double m = 1)
		{
			// With the default scale, MetresToPixels(1) gives 1000 × 3.61, about 3613 pixels.
			return 1000 * m * mmToPixelsScale;
		}

		public double PixelsToMM(double px = 1)
		{
			return px / mmToPixelsScale;
		}

		public double PixelsToMetres(double px = 1)
		{
			return 0.001 * px / mmToPixelsScale;
		}

		public SKMatrix TransformMMToPixel()
		{
			return SKMatrix.CreateScale((float)mmToPixelsScale, (float)mmToPixelsScale);
		}
		#endregion

		#region Utility Methods

		public double GetScreenDPI()
		{
			// The defaults give (1920 / 531.36) × 25.4, about 91.8 dots per inch.
			return (MonitorHorizontalResolution / MonitorWidth) * InchToMM;
		}
		#endregion

		static string settingsFolder = "SystemInfo";
		static string settingsfileName = "SystemInfo.json";

		public string WorkingFolder {get;set;}
		private bool LoadFromFile()
		{
			var loaded = false;
			var filename = Path.Combine(WorkingFolder, settingsFolder, settingsfileName);

			if (File.Exists(filename))
			{
				try
				{
					var json = File.ReadAllText(filename); ;
					SetJSON(json);
					// A successful read returns true; a read or parse exception is passed to
					// ExceptionHandler and false is returned, so the constructor then saves the
					// current values.
					return true;
				}
				catch (Exception exc)
				{
					new ExceptionHandler(exc);
				}
			}



			return loaded;
		}

		public void Save()
		{
			try
			{
				var json = JsonConvert.SerializeObject(this);
				// Reapplying the serialised values to this instance also pushes
				// PenWidthScaleFactor into MediaConverter before the file is written.
				SetJSON(json);

				if (!string.IsNullOrEmpty(json))
				{
					var filePath = Path.Combine(WorkingFolder, settingsFolder);
					if (!Directory.Exists(filePath))
					{
						Directory.CreateDirectory(filePath);
					}

					File.WriteAllText(Path.Combine(filePath, settingsfileName), json);
				}
			}
			catch (Exception exc)
			{
				new ExceptionHandler(exc);
			}
		}
		public void SetJSON(string json)
		{
			var loadedData = (SystemInfo)JsonConvert.DeserializeObject(json,typeof(SystemInfo));
			MediaConverter.PenWidthScaleFactor = (float)loadedData.PenWidthScaleFactor;

			foreach (PropertyInfo prop in loadedData.GetType().GetProperties())
			{
				try
				{
					var value = prop.GetValue(loadedData);

					// Primary is skipped so that loading settings never replaces the shared
					// instance; each other property that fails to copy is handled on its own and
					// the loop carries on.
					if (!prop.Name.Equals("Primary"))
						prop.SetValue(this, value, null);

				}
				catch (Exception exc)
				{
					new ExceptionHandler(exc);
				}
			}
		}


	}



}
