/*
 * Loads an area-fill definition from an XML file in the AreaFills folder under the installation
 * path when the reader is constructed, and exposes it through SymbolFill. The loader reads the
 * area CRS text, the symbol's reference attribute and two x/y vectors into a SymbolFill, parsing
 * numbers with the invariant culture. Exceptions go to ExceptionHandler instead of being thrown,
 * so SymbolFill may be null or only partly filled afterwards.
 */
using System;
using System.IO;
using System.Xml;
using Drasavo.Data.General;
using Quamero.Data.S100.Resource;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Globalization;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
	public class S100AreaFillReader : AbstractS100ResourceReader
	{
		private SymbolFill symbolFill;
		public S100AreaFillReader(string installationPath, string fileName) : base(installationPath, fileName)
		{
			LoadFromFile();
		}

		public SymbolFill SymbolFill { get => symbolFill; }

		private void LoadFromFile()
		{
			string path = Path.Combine(this.installationPath, "AreaFills", fileName);
			try
			{
				XmlDocument xDoc = new XmlDocument();
				xDoc.XmlResolver = null;
				xDoc.Load(path);
				// The prefixed name is tried first and the plain name only when no prefixed
				// element exists, so a document mixing both yields only the prefixed elements.
				XmlNodeList xNodeList = xDoc.GetElementsByTagName("af:symbolFill");
				if (xNodeList.Count == 0)
				{
					xNodeList = xDoc.GetElementsByTagName("symbolFill");
				}
				foreach (XmlNode xNode in xNodeList)
				{
					// A new object is made for each element, so with several symbolFill elements
					// only the last one survives.
					symbolFill = new SymbolFill();
					SymbolFill.AreaCRS = xNode.SelectSingleNode("areaCRS").InnerText;
					SymbolFill.SymbolReference = xNode.SelectSingleNode("symbol").Attributes["reference"].Value;
					float v1x;
					// A failed parse writes 0, so text such as "1e3" (exponents are not allowed by
					// NumberStyles.Number) leaves the coordinate at 0 instead of failing the load.
					float.TryParse(xNode.SelectSingleNode("v1").SelectSingleNode("x").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out v1x);
					float v1y;
					float.TryParse(xNode.SelectSingleNode("v1").SelectSingleNode("y").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out v1y);
					SymbolFill.V1.x = v1x;
					SymbolFill.V1.y = v1y;
					float v2x;
					float v2y;
					float.TryParse(xNode.SelectSingleNode("v2").SelectSingleNode("x").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out v2x);
					float.TryParse(xNode.SelectSingleNode("v2").SelectSingleNode("y").InnerText, NumberStyles.Number, CultureInfo.InvariantCulture, out v2y);
					SymbolFill.V2.x = v2x;
					SymbolFill.V2.y = v2y;
				}
			}
			catch (Exception e)
			{
				new ExceptionHandler(e);
			}
		}
	}

	public class SymbolFill
	{
		[JsonPropertyName("areaCRS")]
		public string AreaCRS { get; set; }
		[JsonPropertyName("symbolReference")]
		public string SymbolReference { get; set; }
		[JsonPropertyName("v1")]
		public V1 V1 { get; set; }
		[JsonPropertyName("v2")]
		public V2 V2 { get; set; }

		public SymbolFill()
		{
			this.V1 = new V1();
			this.V2 = new V2();
		}
	}

	public class V1
	{
		public float x = 0;
		public float y = 0;
	}

	public class V2
	{
		public float x = 0;
		public float y = 0;
	}
}
