/*
 * Turns numeric weather readings into SkiaSharp colours for drawing rain, swell, temperature and
 * wind on the globe. Rain is banded directly by comparing the scaled value against fixed
 * thresholds. Swell, temperature and wind each build a table from whole-number keys to colours on
 * their first call and keep it in a field for later calls. Those three round the converted reading
 * and look it up. A key outside a table's range gives the default SKColor, whose alpha is zero,
 * except for temperature, which falls back to an end colour.
 */
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils
	{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Quamero.Data.CM93.OEMProcesses;
	using Quamero.Data.ENC.Sqlite;
	using Quamero.Data.GSHHS_NetCDF;
	using Quamero.Data.IHO.IHODataProvider;
	using Quamero.Data.IHO.Model;
	using Quamero.Data.IHO.Utils;
	using Quamero.Data.S100;
	using Quamero.Ends.WebClient;

	using Quamero.GlobeViewer.GlobeView;
	using Quamero.IO.NMEA.AgentData;

	using Quamero.Media;
	using Quamero.Media.ColorSpace;

	using Quamero.SkiaUI.CM93CellProvider;
	using Quamero.SkiaUI.GlobeViewer;
	using Quamero.SkiaUI.GlobeViewer.AGSH;
	using Quamero.SkiaUI.GlobeViewer.GSHHS_LayerProvider;
	using Quamero.SkiaUI.S57ENCProvider;
	using Quamero.SkiaUI.S101ENCProvider;

	using Drasavo.Data;
	using Drasavo.Data.ENC;
	using Drasavo.Data.ENC.OEMProcesses;
	using Drasavo.Data.ENC.SQLDB;
	using Drasavo.Data.ENC.UpdateManager;
	using Drasavo.Data.General;
	using Drasavo.Data.DownLoad;

	using SkiaSharp;
	using System.Security.Cryptography.X509Certificates;
	using Quamero.SkiaUI.Utils.S100;

	public class ReadingsPresenter

		{

		/// <summary>
		/// Rain palette: cBlue0 to cBlue11 run from pale to strong blue while alpha climbs from 0
		/// to 200, so heavier rain draws darker and more opaque. cBlue0 has alpha 0 and shows
		/// nothing.
		/// </summary>
		SKColor cBlue0 = new SKColor(230, 240, 255, 0);
		SKColor cBlue1 = new SKColor(230, 240, 255, 45);

		SKColor cBlue2 = new SKColor(207, 222, 255, 65);
		SKColor cBlue3 = new SKColor(184, 204, 255, 80);
		SKColor cBlue4 = new SKColor(161, 187, 255, 95);
		SKColor cBlue5 = new SKColor(138, 169, 255, 110);
		SKColor cBlue6 = new SKColor(115, 152, 255, 125);
		SKColor cBlue7 = new SKColor(92, 134, 255, 140);
		SKColor cBlue8 = new SKColor(69, 116, 255, 155);
		SKColor cBlue9 = new SKColor(46, 99, 255, 170);
		SKColor cBlue10 = new SKColor(23, 81, 255, 200);
		SKColor cBlue11 = new SKColor(0, 64, 255, 200);

		/// <summary>
		/// Each table is built on the first call of its Get method and reused by every later call
		/// on this instance; each is null until then.
		/// </summary>
		Dictionary<int, SKColor> swellColourDictionary;
		Dictionary<int, SKColor> temperatureDictionary;
		Dictionary<int, SKColor> windColourDictionary;

		/// <summary>
		/// Scales the reading by 100000 and picks a band from doubling thresholds (0.1, 0.2, 0.4
		/// ... 51.2); each band excludes its lower edge and includes its upper one. For example
		/// 0.00002 becomes 2.0, which falls in (1.6, 3.2] and gives cBlue6.
		/// </summary>
		public SKColor GetRainColour(double rainValue)
			{
			double multiplier = 100000.0;
			rainValue = rainValue * multiplier;
			SKColor localColour = SKColors.Transparent;

			// Zero, negative and NaN readings skip every band and stay transparent.
			if (rainValue > 0)
				{


				// Scaled values in (0, 0.001] map to cBlue0, whose alpha of 0 leaves them
				// invisible.
				if (rainValue <= 0.001)     //light		//0.001
					{
					localColour = cBlue0;
					}
				else if (rainValue > 0.001 && rainValue <= 0.1)   //drizzle
					{
					localColour = cBlue1;
					}
				else if (rainValue > 0.1 && rainValue <= 0.2)
					{
					localColour = cBlue2;
					}
				else if (rainValue > 0.2 && rainValue <= 0.4)
					{
					localColour = cBlue3;
					}
				else if (rainValue > 0.4 && rainValue <= 0.8)
					{
					localColour = cBlue4;
					}
				else if (rainValue > 0.8 && rainValue <= 1.6)
					{
					localColour = cBlue5;
					}
				else if (rainValue > 1.6 && rainValue <= 3.2)
					{
					localColour = cBlue6;
					}
				else if (rainValue > 3.2 && rainValue <= 6.4)
					{
					localColour = cBlue7;
					}
				else if (rainValue > 6.4 && rainValue <= 12.8)
					{
					localColour = cBlue8;
					}
				else if (rainValue > 12.8 && rainValue <= 25.6)
					{
					localColour = cBlue9;
					}
				else if (rainValue > 25.6 && rainValue <= 51.2)
					{
					localColour = cBlue10;
					}
				else if (rainValue > 51.2)
					{
					// Everything above 51.2 shares the strongest colour.
					localColour = cBlue11;
					}
				}

			return localColour;
			}

		/// <summary>
		/// Converts metres to feet, rounds, and looks the colour up in a table keyed 1 to 74. For
		/// example 2.0 becomes about 6.56 ft, rounds to 7, and key 7 in (5, 7] gives #4361EE at
		/// alpha 200.
		/// </summary>
		public SKColor GetSwellColour(double readingValue)
			{
			byte alpha = 200;
			// converted to feet

			readingValue = readingValue / 0.3048;
			SKColor localColour = SKColors.Transparent;
			List<string> colorStringList = new List<string>
			{
				"#2BCDFF",
				"#3694FF",
				"#4361EE",
				"#3F37C9",
				"#520EBF",
				"#7209B7",
				"#9410AB",
				"#B5179E",
				"#D61E92",
				"#F72585",
				"#F77225",
				"#FFA024",
				"#FFC830"
			};

			// Parsed on every call, before the table check; each entry gets alpha 200.
			List<SKColor> colourList = colorStringList
				.Select(color => SKColor.Parse(color).WithAlpha(alpha)).ToList();

			if (swellColourDictionary == null)
				{
				swellColourDictionary = new Dictionary<int, SKColor>();
				// Keys run from 1 to 74, and keys 51 to 74 fall into the (40, 75] branch and get
				// #F77225.
				for (int i = 1; i < 75; i++)
					{
					if (i <= 1)       //swash
						{
						localColour = colourList[0];
						}
					else if (i > 1 && i <= 5)
						{
						localColour = colourList[1];
						}
					else if (i > 5 && i <= 7)
						{
						localColour = colourList[2];
						}
					else if (i > 7 && i <= 9)
						{
						localColour = colourList[3];
						}
					else if (i > 9 && i <= 12)
						{
						localColour = colourList[4];
						}
					else if (i > 12 && i <= 16)
						{
						localColour = colourList[5];
						}
					else if (i > 16 && i <= 20)
						{
						localColour = colourList[6];
						}
					else if (i > 20 && i <= 30)
						{
						localColour = colourList[7];
						}
					else if (i > 30 && i <= 40)
						{
						localColour = colourList[8];
						}
					else if (i > 40 && i <= 50)
						{
						localColour = colourList[9];
						}
					else if (i > 40 && i <= 75)
						{
						localColour = colourList[10];
						}
					else if (i > 75)       //Heavy storm wind delivered swell
						{
						localColour = colourList[11];
						}
					swellColourDictionary.Add(i, localColour);
					}
				}

			if (readingValue > 0)
				{
				// Math.Round rounds halves to even, so 2.5 ft gives key 2 and 3.5 ft gives key 4.
				// A key above 74, or a reading under 0.5 ft that rounds to 0, is missing from the
				// table, and TryGetValue then sets the default SKColor with alpha 0.
				int key = (int)Math.Round(readingValue);
				swellColourDictionary.TryGetValue(key, out localColour);
				}
			return localColour;
			}

		/// <summary>
		/// Subtracts 273, turning a Kelvin reading into roughly Celsius, then looks the rounded
		/// value up in a table keyed -49 to 50. For example 293.4 becomes 20.4, rounds to 20, and
		/// key 20 in (18, 21] gives (255, 221, 0) at alpha 200.
		/// </summary>
		public SKColor GetTemperatureColour(double readingValue)
			{
			byte alpha = 200;
			readingValue = readingValue - 273;

			// Transparent white, returned unchanged only when the converted reading is -999 or
			// lower, or NaN.
			SKColor localColour = new SKColor(255, 255, 255, 0);



			if (temperatureDictionary == null)
				{
				temperatureDictionary = new Dictionary<int, SKColor>();
				// The outer ranges split at -15 and 15, and their inner bands cover every key from
				// -49 to 50, so each key gets its own colour rather than one left over from the
				// previous pass.
				for (int i = -49; i <= 50; i++)
					{
					if (i > -50 && i <= -15)
						{
						if (i > -50 && i <= -45)
							{
							localColour = new SKColor(39, 60, 140, alpha);
							}
						else if (i > -45 && i <= -40)
							{
							localColour = new SKColor(38, 70, 150, alpha);
							}
						else if (i > -40 && i <= -36)
							{
							localColour = new SKColor(35, 80, 160, alpha);
							}
						else if (i > -36 && i <= -32)
							{
							localColour = new SKColor(31, 90, 170, alpha);
							}
						else if (i > -32 && i <= -28)
							{
							localColour = new SKColor(26, 100, 180, alpha);
							}
						else if (i > -28 && i <= -24)
							{
							localColour = new SKColor(19, 110, 200, alpha);
							}
						else if (i > -24 && i <= -21)
							{
							localColour = new SKColor(12, 120, 225, alpha);
							}
						else if (i > -21 && i <= -18)
							{
							localColour = new SKColor(3, 130, 230, alpha);
							}
						else if (i > -18 && i <= -15)
							{
							localColour = new SKColor(0, 145, 240, alpha);
							}
						}
					else if (i > -15 && i <= 15)
						{
						if (i > -15 && i <= -12)
							{
							localColour = new SKColor(0, 158, 225, alpha);
							}
						else if (i > -12 && i <= -9)
							{
							localColour = new SKColor(0, 160, 220, alpha);
							}
						else if (i > -9 && i <= -6)
							{
							localColour = new SKColor(0, 178, 215, alpha);
							}
						else if (i > -6 && i <= -3)
							{
							localColour = new SKColor(0, 190, 210, alpha);
							}
						else if (i > -3 && i <= 0)
							{
							localColour = new SKColor(40, 200, 200, alpha);
							}
						else if (i > 0 && i <= 3)
							{
							localColour = new SKColor(120, 210, 170, alpha);
							}
						else if (i > 3 && i <= 6)
							{
							localColour = new SKColor(140, 220, 120, alpha);
							}
						else if (i > 6 && i <= 9)
							{
							localColour = new SKColor(160, 235, 95, alpha);
							}
						else if (i > 9 && i <= 12)
							{
							localColour = new SKColor(200, 245, 80, alpha);
							}
						else if (i > 12 && i <= 15)
							{
							localColour = new SKColor(243, 251, 2, alpha);
							}
						}
					else if (i > 15 && i <= 50)
						{
						if (i > 15 && i <= 18)
							{
							localColour = new SKColor(255, 237, 0, alpha);
							}
						else if (i > 18 && i <= 21)
							{
							localColour = new SKColor(255, 221, 0, alpha);
							}
						else if (i > 21 && i <= 24)
							{
							localColour = new SKColor(255, 201, 0, alpha);
							}
						else if (i > 24 && i <= 28)
							{
							localColour = new SKColor(255, 171, 0, alpha);
							}
						else if (i > 28 && i <= 32)
							{
							localColour = new SKColor(255, 129, 0, alpha);
							}
						else if (i > 32 && i <= 36)
							{
							localColour = new SKColor(241, 120, 12, alpha);
							}
						else if (i > 36 && i <= 40)
							{
							localColour = new SKColor(226, 106, 35, alpha);
							}
						else if (i > 40 && i <= 45)
							{
							localColour = new SKColor(213, 69, 60, alpha);
							}
						else if (i > 45 && i <= 50)
							{
							localColour = new SKColor(181, 60, 89, alpha);
							}
						}
					temperatureDictionary.Add(i, localColour);
					}
				}

			if (readingValue > -999)
				{
				int key = (int)Math.Round(readingValue);

				// Out-of-table values still get a colour: a reading above 50 gets a purple end
				// colour, and anything below -49 repeats the coldest band.
				if (!temperatureDictionary.TryGetValue(key, out localColour))
					{
					if (readingValue > 50)
						{
						localColour = new SKColor(150, 50, 110, alpha);
						}
					else
						{
						localColour = new SKColor(39, 60, 140, alpha);
						}
					}
				}
			return localColour;
			}

		/// <summary>
		/// Rounds the reading and looks it up in an opaque table keyed 1 to 79, grouped in steps of
		/// five. For example 12.6 rounds to 13, which lands in (10, 15] and gives #21a7c3.
		/// </summary>
		public SKColor GetWindColour(double readingValue)
			{
			byte alpha = 255;
			SKColor localColour = SKColors.Transparent;
			if (windColourDictionary == null)
				{
				windColourDictionary = new Dictionary<int, SKColor>();
				// Keys 1 to 5 use the second entry, and every key from 41 upward shares the tenth,
				// #da3b6e.
				List<string> colorStringList = new List<string>
			{
				"#4c257e",
				"#4c257e",
				"#574fe2",
				"#21a7c3",
				"#14f2c3",
				"#fdffc6",
				"#ffcaa2",
				"#ff9999",
				"#da3b6e",
				"#da3b6e",
				"#da3b6e",
			};

				List<SKColor> colourList = colorStringList
								.Select(color => SKColor.Parse(color).WithAlpha(alpha)).ToList();

				for (int i = 1; i < 80; i++)
					{
					if (i <= 0)
						{
						localColour = colourList[0];
						}
					else if (i <= 5)
						{
						localColour = colourList[1];
						}
					else if (i <= 10)
						{
						localColour = colourList[2];
						}
					else if (i <= 15)
						{
						localColour = colourList[3];
						}
					else if (i <= 20)
						{
						localColour = colourList[4];
						}
					else if (i <= 25)
						{
						localColour = colourList[5];
						}
					else if (i <= 30)
						{
						localColour = colourList[6];
						}
					else if (i <= 35)
						{
						localColour = colourList[7];
						}
					else if (i <= 40)
						{
						localColour = colourList[8];
						}
					else
						{
						localColour = colourList[9];
						}

					windColourDictionary.Add(i, localColour);
					}
				}

			// Readings at or below zero keep SKColors.Transparent. Values that round to 0 or above
			// 79 get the default SKColor from a failed TryGetValue; both have alpha 0.
			if (readingValue > 0)
				{
				int key = (int)Math.Round(readingValue);
				windColourDictionary.TryGetValue(key, out localColour);
				}
			return localColour;
			}
		}
	}
