/*
 * Reads a colour profile XML file from the ColorProfiles folder during construction into two
 * dictionaries: colour descriptions keyed by token, and palettes keyed by name whose items map
 * tokens to CIE xyL and sRGB values. A missing file leaves both dictionaries empty. Colours and
 * palettes are read in two separate passes over the document. Each colour entry has its own guard,
 * while any failure in the palette pass stops that pass and goes to ExceptionHandler, keeping
 * whatever was added before it.
 */
using System;
using System.IO;
using System.Xml;
using Drasavo.Data.General;
using Quamero.Data.S100.Resource;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Text.Json;
using System.Globalization;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
	public class S100ColourProfileReader : AbstractS100ResourceReader
	{
		private Dictionary<string, Palette> pallets = new Dictionary<string, Palette>();
		private Dictionary<string, Colour> colours = new Dictionary<string, Colour>();

		public S100ColourProfileReader(string installationPath, string fileName) : base(installationPath, fileName)
		{
			LoadFromFile();
		}

		public Dictionary<string, Colour> Colours { get => colours; }
		public Dictionary<string, Palette> Pallets { get => pallets; }

		private void LoadFromFile()
		{
			string path = Path.Combine(this.installationPath, "ColorProfiles", fileName);
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(path);
				foreach (XmlNode colorNode in xDoc.GetElementsByTagName("colors"))
				{
					// Each child of a colors element is one colour. A child without the token or
					// name attribute or the description element is skipped by the inner catch. So
					// is a child whose token repeats an earlier one, because Dictionary.Add
					// throws, and the first entry for that token is kept.
					foreach (XmlNode xNode in colorNode.ChildNodes)
					{
						try
						{
							Colour colour = new Colour();
							colour.Token = xNode.Attributes["token"].Value;
							colour.Name = xNode.Attributes["name"].Value;
							colour.Description = xNode.SelectSingleNode("description").InnerText;
							Colours.Add(colour.Token, colour);
						}
						catch (Exception e)
						{
							new ExceptionHandler(e);
						}
					}
				}
				foreach (XmlNode paletteNode in xDoc.GetElementsByTagName("palette"))
				{
					Palette palette = new Palette();
					palette.Name = paletteNode.Attributes["name"].Value;
					// The palette is registered before its items are read, so if an item fails the
					// palette stays in Pallets with only the items read so far; a repeated palette
					// name throws here and ends the palette pass.
					Pallets.Add(palette.Name, palette);
					foreach (XmlNode paletteItemNode in paletteNode.ChildNodes)
					{
						PaletteItem item = new PaletteItem();
						item.Token = paletteItemNode.Attributes["token"].Value;
						// The cie/xyL path is read without null checks, so an item lacking it
						// throws and ends the palette pass.
						XmlNode xyLNode = paletteItemNode.SelectSingleNode("cie").SelectSingleNode("xyL");
						float cieX, cieY, cieL;
						float.TryParse(xyLNode.SelectSingleNode("x").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out cieX);
						float.TryParse(xyLNode.SelectSingleNode("y").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out cieY);
						float.TryParse(xyLNode.SelectSingleNode("L").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out cieL);
						item.CIE.XYL.x = cieX;
						item.CIE.XYL.y = cieY;
						item.CIE.XYL.L = cieL;

						XmlNode srgbNode = paletteItemNode.SelectSingleNode("srgb");
						int red, green, blue;
						// Channels are parsed with the current culture, unlike the CIE values, and
						// unparseable text gives 0.
						int.TryParse(srgbNode.SelectSingleNode("red").InnerText, out red);
						int.TryParse(srgbNode.SelectSingleNode("green").InnerText, out green);
						int.TryParse(srgbNode.SelectSingleNode("blue").InnerText, out blue);
						// The cast keeps only the low eight bits under default unchecked
						// arithmetic, e.g. 300 becomes 44 and -1 becomes 255.
						item.SRGB.Red = (byte)red;
						item.SRGB.Green = (byte)green;
						item.SRGB.Blue = (byte)blue;
						palette.Items.Add(item.Token, item);
					}
				}
			}
			catch (Exception e)
			{
				new ExceptionHandler(e);
			}
		}
	}

	public class Colour
	{
		public string Token { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}

	public class Palette
	{
		[JsonPropertyName("name")]
		public string Name { get; set; }
		[JsonPropertyName("tokens")]
		public Dictionary<string, PaletteItem> Items
		{
			get { return this.items; }
		}
		private Dictionary<string, PaletteItem> items = new Dictionary<string, PaletteItem>();
	}

	public class PaletteItem
	{
		[JsonPropertyName("token")]
		public string Token { get; set; }
		/// <summary>
		/// Excluded from JSON, so serialized palette items carry only the token and the rgb colour.
		/// </summary>
		[JsonIgnore]
		public CIE CIE { get; set; }
		[JsonPropertyName("rgb")]
		public SRGB SRGB { get; set; }

		public PaletteItem()
		{
			this.CIE = new CIE();
			this.SRGB = new SRGB();
		}
	}

	public class CIE
	{
		public XYL XYL;

		public CIE()
		{
			this.XYL = new XYL();
		}
	}

	public class XYL
	{
		public float x;
		public float y;
		public float L;
	}

	public class SRGB
	{
		[JsonPropertyName("red")]
		public byte Red;
		[JsonPropertyName("green")]
		public byte Green;
		[JsonPropertyName("blue")]
		public byte Blue;
	}	
}
