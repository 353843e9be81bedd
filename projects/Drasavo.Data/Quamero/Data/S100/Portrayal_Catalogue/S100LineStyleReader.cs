/*
 * Loads a line style from an XML file in the LineStyles folder during construction, exposing its
 * interval length, pen stroke, dashes and symbol placements. Stroke is created before loading
 * because the loader only sets its width and colour. When the file holds several lineStyle
 * elements, the interval length and stroke end up with the last element's values, while dashes and
 * symbol references from all of them accumulate in document order. Loading exceptions go to
 * ExceptionHandler, leaving whatever was read up to that point.
 */
using System;
using System.IO;
using System.Xml;
using Drasavo.Data.General;
using Quamero.Data.S100.Resource;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Globalization;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
	public class S100LineStyleReader : AbstractS100ResourceReader
	{
		private List<SymbolReference> symbolReferences = new List<SymbolReference>();
		private List<Dash> dashes = new List<Dash>();

		public S100LineStyleReader(string installationPath, string fileName) : base(installationPath, fileName) 
		{
			this.Stroke = new Stroke();
			LoadFromFile();
		}
	
		public float IntervalLength { get; private set; }
		public Stroke Stroke { get; private set; }
		public List<SymbolReference> SymbolReferences
		{
			get
			{
				return symbolReferences;
			}
		}
		public List<Dash> Dashes
		{
			get
			{
				return dashes;
			}
		}

		private void LoadFromFile()
		{
			string path = Path.Combine(this.installationPath, "LineStyles", fileName);
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(path);
				XmlNodeList xNodeList = xDoc.GetElementsByTagName("ls:lineStyle");
				if (xNodeList.Count == 0)
				{
					xNodeList = xDoc.GetElementsByTagName("lineStyle");
				}
				foreach (XmlNode lineStyleNode in xNodeList)
				{
					XmlNode intervalLengthNode = lineStyleNode.SelectSingleNode("intervalLength");
					// intervalLength is optional: when absent the property keeps 0 or a value from
					// an earlier lineStyle element, and when present but unparseable it becomes 0.
					if (intervalLengthNode != null)
					{
						float.TryParse(intervalLengthNode.InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out var intervalLengthValue);
						IntervalLength = intervalLengthValue;
					}

					XmlNode penNode = lineStyleNode.SelectSingleNode("pen");
					// The pen element, its width attribute and its color child are required; a
					// missing one throws, which ends loading with the dashes and symbols of this
					// element unread.
					float.TryParse(penNode.Attributes["width"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var strokeWidth);
					this.Stroke.Width = strokeWidth;
					this.Stroke.Colour = penNode.SelectSingleNode("color").InnerText;

					foreach (XmlNode xNode in lineStyleNode.SelectNodes("dash"))
					{
						string start = xNode.SelectSingleNode("start").InnerText;
						string length = xNode.SelectSingleNode("length").InnerText;
						Dash dash = new Dash();
						// Start and length are assigned only on a successful parse, so unparseable
						// text leaves the Dash default of 0, while a missing start or length
						// element throws instead.
						if (float.TryParse(start, NumberStyles.Number, CultureInfo.InvariantCulture, out var startValue))
						{
							dash.Start = startValue;
						}
						if (float.TryParse(length, NumberStyles.Number, CultureInfo.InvariantCulture, out var lengthValue))
						{
							dash.Length = lengthValue;
						}
						this.Dashes.Add(dash);
					}

					foreach (XmlNode xNode in lineStyleNode.SelectNodes("symbol"))
					{
						string reference = xNode.Attributes["reference"].Value;
						string position = xNode.SelectSingleNode("position").InnerText;
						SymbolReference symbolReference = new SymbolReference();
						symbolReference.Reference = reference;
						// An unparseable position leaves Position at 0.
						if (float.TryParse(position, NumberStyles.Number, CultureInfo.InvariantCulture, out var positionValue))
						{
							symbolReference.Position = positionValue;
						}
						SymbolReferences.Add(symbolReference);
					}
				}
			}			
			catch (Exception e)
			{
				new ExceptionHandler(e);
			}
		}
	}

	public class Stroke
	{
		[JsonPropertyName("width")]
		public float Width { get; set; }
		[JsonPropertyName("colour")]
		public string Colour { get; set; }
	}

	public class Dash
	{
		[JsonPropertyName("start")]
		public float Start { get; set; }
		[JsonPropertyName("length")]
		public float Length { get; set; }
	}

	public class SymbolReference
	{
		[JsonPropertyName("reference")]
		public string Reference { get; set; }
		[JsonPropertyName("position")]
		public float Position { get; set; }
	}
}
