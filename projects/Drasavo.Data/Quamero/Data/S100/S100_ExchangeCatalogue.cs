/*
 * Reads an S-100 exchange catalogue XML file into this object's header fields, a catalogue-level
 * product specification, and lists of dataset, support-file and catalogue discovery entries.
 * LoadFile loads the document, takes the root element's prefix as NS, registers it and some fixed
 * prefixes in one namespace manager, and then runs the decoders in a fixed order. Every decoder
 * builds its element names as NS plus a local name, so NS must be set before any of them runs. The
 * dataset decoder both reads and replaces the shared ProductSpecification, so the root-level
 * specification is decoded before it. Most decoders swallow errors for each entry. An error that
 * escapes is caught in LoadFile, which then returns false, and entries already added stay in the
 * lists.
 */
using Drasavo.Data.General;
using Quamero.Data.S100.Common;
using Quamero.Data.S100.S100;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Quamero.Data.S100
{
	/// <summary>
	/// S-100 交换目录（Exchange Catalogue）。
	/// </summary>
	public class S100_ExchangeCatalogue
	{
		private List<string> _Certificates = new List<string>();
		public List<string> Certificates
		{
			get
			{
				return _Certificates;
			}
			set
			{
				_Certificates = value;
			}
		}

		/// <summary>
		/// Filled in document order by DecodeDataSetDiscoveryMeta. LoadFile appends to this list
		/// without clearing it, so loading a second file into the same instance adds to the entries
		/// already there.
		/// </summary>
		public List<S100_DatasetDiscovery> S100DatasetDiscoveries { get; set; } = new List<S100_DatasetDiscovery>();

		public List<S100_SupportFile> SupportFiles { get; set; } = new List<S100_SupportFile>();

		/// <summary>
		/// 标识符
		/// </summary>
		public string Identifier { get; set; }

		/// <summary>
		/// 时间
		/// </summary>
		public DateTime DateTime { get; set; }
		/// <summary>
		/// Prefix of the root element's qualified name: "S100XC:S100_ExchangeCatalogue" gives
		/// "S100XC". A root with no prefix splits into its whole name, which is then used as the
		/// prefix. It stays null until LoadFile runs.
		/// </summary>
		public string NS { get; set; }

		public List<S100_CatalogueDiscovery> S100CatalogueDiscoveries { get; set; } = new List<S100_CatalogueDiscovery>();
		/// <summary>
		/// First set from the root-level productSpecification, then replaced by each dataset entry
		/// that has its own. A dataset entry without one takes whatever value this holds at that
		/// moment, so the result depends on document order.
		/// </summary>
		public S100_ProductSpecification ProductSpecification { get; set; }

		/// <summary>
		/// 说明
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// 注释
		/// </summary>
		public string Comment { get; set; }

		/// <summary>
		/// 版本标识符
		/// </summary>
		public string VerIdentifier { get; set; }

		/// <summary>
		/// Returns true only when no exception escapes any of the five decoders; a missing file or
		/// malformed XML makes it return false with nothing decoded.
		/// </summary>
		public bool LoadFile(string cataloguePath)
		{
			bool done = false;
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(cataloguePath);
				char[] sep = ":".ToCharArray();
				// Splits the root's qualified name on ':' and keeps the part before the colon as
				// the prefix used in every later XPath lookup.
				string[] parts = xmlDocument.DocumentElement.Name.Split(sep);
				NS = parts[0];
				XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
				// XPath prefixes resolve only through this manager, not through the file's own
				// xmlns declarations, so the file's prefix is bound to the root namespace URI.
				// S100SE is bound to that same URI, so either prefix matches root-namespace
				// elements.
				xmlnsManager.AddNamespace(NS, xmlDocument.DocumentElement.NamespaceURI);
				xmlnsManager.AddNamespace(@"S100SE", xmlDocument.DocumentElement.NamespaceURI);
				// The gex and gml bindings are needed by the .//gex: paths in DecodeExtent and the
				// .//gml:pos path in DecodeDataCoverage.
				xmlnsManager.AddNamespace(@"gex", "http://standards.iso.org/iso/19115/-3/gex/1.0");
				xmlnsManager.AddNamespace(@"gco", "http://standards.iso.org/iso/19115/-3/gco/1.0");
				xmlnsManager.AddNamespace(@"gml", "http://www.opengis.net/gml/3.2");
				xmlnsManager.AddNamespace(@"S111XC", "http://www.iho.int/s111/1.0/xc");// S111 catalogue

				// The header and root-level specification are decoded first because the dataset
				// decoder falls back to the ProductSpecification they leave.
				DecodeHeader(xmlDocument, xmlnsManager);
				DecodeProductSpecification(xmlDocument, xmlnsManager);

				DecodeDataSetDiscoveryMeta(xmlDocument, xmlnsManager);
				DecodeSupportFileDescoveryMeta(xmlDocument, xmlnsManager);
				DecodeCatalogueDiscoveryMeta(xmlDocument, xmlnsManager);

				done = true;
			}
			catch (Exception eX)
			{
				// The exception is passed to ExceptionHandler, and done stays false, so the caller
				// sees the failure only through the return value.
				ExceptionHandler exceptionHandler = new ExceptionHandler(eX);
			}
			return done;
		}

		/// <summary>
		/// Its own catch keeps a malformed header from stopping the decoders that follow it in
		/// LoadFile.
		/// </summary>
		private void DecodeHeader(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
		{
			try
			{
				string fullName = NS + ":identifier";
				XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					//<s100SE:identifier> urn:x-object-file:IMO-NAV-ENC-GTM-EU-Y:topLevelData:cats: S-DD_19_unsigned.S100Catxml version- 3.0  </s100SE:identifier>
					Identifier = node.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// DateTime
					fullName = NS + ":dateTime";
					if (node.SelectSingleNode(fullName, xmlnsManager) != null)
					{
						// DateTime.Parse with the invariant culture reads a value such as
						// 2020-06-12T09:08:18Z as UTC and returns it converted to local time; text
						// that does not parse throws into the catch below.
						string dt = node.SelectSingleNode(fullName, xmlnsManager).InnerText;
						// 2020-06-12T09:08:18Z
						DateTime = DateTime.Parse(dt, CultureInfo.InvariantCulture);
					}
				}
			}
			catch (Exception eX)
			{
				ExceptionHandler exceptionHandler = new ExceptionHandler(eX);
			}
		}
		/// <summary>
		/// Replaces ProductSpecification only when the root has a productSpecification child, so a
		/// missing element leaves the earlier value, which is null on a new instance.
		/// </summary>
		private void DecodeProductSpecification(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
		{
			string fullName = NS + ":productSpecification";
			XmlNode specificationsNode = xmlDocument.DocumentElement.SelectSingleNode(fullName, xmlnsManager);
			if (specificationsNode != null)
			{
				this.ProductSpecification = DecodeProductSpecification(specificationsNode, xmlnsManager);
			}
		}

		/// <summary>
		/// Builds one S100_DatasetDiscovery for each S100_DatasetDiscoveryMetadata child of
		/// datasetDiscoveryMetadata. Each entry has its own try, so a bad entry is logged and the
		/// loop moves on to the next one.
		/// </summary>
		private void DecodeDataSetDiscoveryMeta(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
		{
			string fullName = NS + ":datasetDiscoveryMetadata";
			XmlNode metadatasNode = xmlDocument.DocumentElement.SelectSingleNode(fullName, xmlnsManager);
			if (metadatasNode == null)
			{
				return;
			}
			fullName = NS + ":S100_DatasetDiscoveryMetadata";

			var productMetaNodes = metadatasNode.SelectNodes(fullName, xmlnsManager);
			foreach (XmlNode productMetaNode in productMetaNodes)
			{
				try
				{
					// each data element
					S100_DatasetDiscovery s100Discovery = new S100_DatasetDiscovery();
					// The entry is added before its fields are read, so an entry that fails
					// partway stays in the list with only the fields read before the error.
					S100DatasetDiscoveries.Add(s100Discovery);//增加数据集发现

					// fileName
					fullName = NS + ":fileName";
					// The ?. operator yields null when the element is absent instead of throwing.
					s100Discovery.FileName = productMetaNode.SelectSingleNode(fullName, xmlnsManager)?.InnerText;

					// 文件路径
					fullName = NS + ":filePath";
					s100Discovery.FilePath = productMetaNode.SelectSingleNode(fullName, xmlnsManager)?.InnerText;

					// Compress
					fullName = NS + ":compressionFlag";
					XmlNode compressNode = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (compressNode != null)
					{
						var compressed = compressNode.InnerText;
						// bool.Parse accepts "true" or "false" in any letter case; other text,
						// such as "1", throws and ends this entry.
						s100Discovery.CompressionFlag = bool.Parse(compressed);
					}

					// Protection
					fullName = NS + ":dataProtection";
					XmlNode dataProtection = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (dataProtection != null)
					{
						var protection = dataProtection.InnerText;
						s100Discovery.DataProtection = bool.Parse(protection);
					}

					// copyright
					fullName = NS + ":copyright";
					XmlNode node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					s100Discovery.Copyright = node != null ? node.InnerText : null;
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);

					// purpose
					fullName = NS + ":purpose";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.Purpose = node.InnerText;
					}
					else
					{
						// A missing purpose is stored as the literal "unKnown" instead of null.
						s100Discovery.Purpose = "unKnown";
					}

					// NotForNavigation
					fullName = NS + ":notForNavigation";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.NotForNavigation = bool.Parse(node.InnerText);
					}

					// 版本号
					fullName = NS + ":editionNumber";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						// int.Parse throws on text that is not a whole number, such as "1.0", and
						// that ends the decoding of this entry.
						s100Discovery.EditionNumber = int.Parse(node.InnerText);
					}

					// 修订版本号
					fullName = NS + ":updateNumber";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.UpdateNumber = int.Parse(node.InnerText);
					}

					// 修订发行日期
					fullName = NS + ":updateApplicationDate";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						// Uses the invariant culture, so an ISO date like 2019-09-02T00:00:00Z
						// parses the same way whatever the machine's culture; unparsable text ends
						// the entry.
						s100Discovery.UpdateApplicationDate = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
					}

					// issueDate
					fullName = NS + ":issueDate";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.IssueDate = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
					}

					// 数字签名引用
					fullName = NS + ":digitalSignatureReference";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.DigitalSignatureReference = node.InnerText;
					}

					//ProductSpecification
					fullName = NS + ":productSpecification";
					// An entry's own productSpecification takes precedence and also becomes the
					// catalogue-wide ProductSpecification. Without one, the entry shares the
					// current catalogue-wide object.
					XmlNode prodNode = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (prodNode != null)
					{
						s100Discovery.ProductSpecification = DecodeProductSpecification(prodNode, xmlnsManager);
						this.ProductSpecification = s100Discovery.ProductSpecification;
					}
					else
					{
						s100Discovery.ProductSpecification = this.ProductSpecification;
					}

					//DigitalSignatureValues
					s100Discovery.DigitalSignatureValues = DecodeDigitalSignature(productMetaNode, xmlnsManager);

					// DataCoverage
					s100Discovery.DataCoverage = DecodeDataCoverage(productMetaNode, xmlnsManager);

					// 产区代码
					fullName = NS + ":producerCode";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.ProducerCode = node.InnerText;
					}

					// 编码格式
					fullName = NS + ":encodingFormat";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.EncodingFormat = node.InnerText;
					}

					//comment
					fullName = NS + ":comment";
					s100Discovery.Comment = productMetaNode.SelectSingleNode(fullName, xmlnsManager)?.InnerText;

					//navigationPurpose
					fullName = NS + ":navigationPurpose";
					s100Discovery.NavigationPurpose = productMetaNode.SelectSingleNode(fullName, xmlnsManager)?.InnerText;

					//dataCoverage extent boundingBox
					fullName = NS + ":boundingBox";
					var boundNode = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (boundNode != null)
					{
						// Sides that are missing or not numbers keep the values the new extent
						// started with.
						s100Discovery.BoundingBox = DecodeExtent(boundNode, xmlnsManager);
					}

					// 时间段
					fullName = NS + ":temporalExtent";
					XmlNode temporalNode = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (temporalNode != null)
					{
						// Only begin and end times that parse are set; the rest keep their
						// defaults.
						s100Discovery.TemporalExtent = DecodeTemporalExtent(temporalNode, xmlnsManager);
					}
				}
				catch (Exception ex)
				{
					// Writes the error to standard error and keeps the entry already added to the
					// list.
					Console.Error.WriteLine($"Error decoding dataset discovery: {ex.Message}");
					continue;
				}
			}
		}

		/// <summary>
		/// Decodes each S100_CatalogueDiscoveryMetadata child into an S100_CatalogueDiscovery. This
		/// method has no try block, so an error ends it and makes LoadFile return false, and the
		/// entries added so far stay in the list.
		/// </summary>
		private void DecodeCatalogueDiscoveryMeta(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
		{
			string fullName = NS + ":catalogueDiscoveryMetadata";
			XmlNode metadatasNode = xmlDocument.DocumentElement.SelectSingleNode(fullName, xmlnsManager);
			if (metadatasNode != null)
			{
				fullName = NS + ":S100_CatalogueDiscoveryMetadata";
				var productMetaNodes = metadatasNode.SelectNodes(fullName, xmlnsManager);
				foreach (XmlNode productMetaNode in productMetaNodes)
				{
					// each  element
					S100_CatalogueDiscovery s100Discovery = new S100_CatalogueDiscovery();
					this.S100CatalogueDiscoveries.Add(s100Discovery);

					// fileName
					fullName = NS + ":fileName";
					// This lookup has no null check, so an entry without fileName throws a
					// NullReferenceException. That exception ends this method and causes LoadFile
					// to return false.
					s100Discovery.FileName = productMetaNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					//Purpose
					fullName = NS + ":purpose";
					XmlNode node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.Purpose = node.InnerText;
					}

					// 版本号
					fullName = NS + ":editionNumber";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						// The edition number is kept as text here, while dataset entries parse it
						// to an int.
						s100Discovery.EditionNumber = node.InnerText;
					}

					// Scope
					fullName = NS + ":scope";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.Scope = node.InnerText;
					}

					// 修订版本号
					fullName = NS + ":versionNumber";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.VersionNumber = node.InnerText;
					}

					// 发行日期
					fullName = NS + ":issueDate";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						// An issueDate that cannot be parsed throws out of this method and,
						// through LoadFile, leaves the later catalogue entries unread.
						s100Discovery.IssueDate = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
					}

					// 数字签名引用
					fullName = NS + ":digitalSignatureReference";
					node = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Discovery.DigitalSignatureReference = node.InnerText;
					}

					//ProductSpecification
					fullName = NS + ":productSpecification";
					XmlNode prodNode = productMetaNode.SelectSingleNode(fullName, xmlnsManager);
					if (prodNode != null)
					{
						// Unlike dataset entries, there is no fallback to the catalogue-level
						// specification, so a missing element leaves the property as the new
						// object had it.
						s100Discovery.ProductSpecification = DecodeProductSpecification(prodNode, xmlnsManager);
					}

					// 数字签名

					//DigitalSignatureValues
					s100Discovery.DigitalSignatures = DecodeDigitalSignature(productMetaNode, xmlnsManager);
				}
			}
		}

		/// <summary>
		/// Collects each direct digitalSignatureValue child of node as one signature holding the
		/// element's text, and takes the ID from the first child's id attribute.
		/// </summary>
		private List<S100_DigitalSignature> DecodeDigitalSignature(XmlNode node, XmlNamespaceManager xmlnsManager)
		{
			List<S100_DigitalSignature> signatures = new List<S100_DigitalSignature>();
			// DigitalSignature 
			string fullName = NS + ":digitalSignatureValue";
			var nodess = node.SelectNodes(fullName, xmlnsManager);
			foreach (XmlNode productNode in nodess)
			{
				try
				{
					S100_DigitalSignature s100DigitalSignature = new S100_DigitalSignature();
					s100DigitalSignature.Signature = productNode.InnerText;
					signatures.Add(s100DigitalSignature);
					// When the element holds only text, its first child is a text node with no
					// attributes, so this lookup throws. The empty catch then leaves the signature
					// in the list with its text but no ID.
					s100DigitalSignature.ID = productNode.FirstChild.Attributes["id"].Value;
				}
				catch { }
			}
			return signatures;
		}

		// <cn:productSpecification>
		//<cn:ProductSpecification id="uuid.0e87981b-2273-4578-8df2-b2d3ccfbb652">
		//       <cn:productIdentifier>urn:x-mrn:iho:s100:1:m:S-422:4.0</cn:productIdentifier>
		//       <cn:number>422</cn:number>
		//       <cn:name>Specification for Harmonization of S-401 Inland Navigational Paper Chart (INP) and Inland ENC (IENC)</cn:name>
		//       <cn:version>1.0.0</cn:version>
		//       <cn:date>2022-09-22</cn:date>
		//</cn:ProductSpecification>
		//	</cn:productSpecification>
		private S100_ProductSpecification DecodeProductSpecification(XmlNode productNode, XmlNamespaceManager xmlnsManager)
		{
			// Always returns a new object. An error partway through leaves the fields that were
			// read before it and skips the rest; with a bad number, for example, name, version and
			// date are not read.
			S100_ProductSpecification productSpecification = new S100_ProductSpecification();
			try
			{
				// productIdentifier
				string fullName = NS + ":productIdentifier";
				XmlNode node = productNode.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					// 解析产品规格
					foreach (var s100Product in S100Paths.S100Products)
					{
						if (node.InnerText.Contains(s100Product))
						{
							productSpecification.ProductIdentifier = s100Product;
							break;
						}
					}

					// Checked after the loop, so an identifier containing "S-124" always ends up
					// with "S-124", even if a list entry matched earlier.
					if (node.InnerText.Contains("S-124"))
					{
						productSpecification.ProductIdentifier = "S-124";
					}
				}
				// number
				fullName = NS + ":number";
				node = productNode.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					// int.Parse throws on text that is not a whole number, and the catch then
					// skips name, version and date.
					productSpecification.ProductNumber = int.Parse(node.InnerText);
				}

				// name
				fullName = NS + ":name";
				node = productNode.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					productSpecification.Name = node.InnerText;
				}

				// version
				fullName = NS + ":version";
				node = productNode.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					productSpecification.Version = node.InnerText;
				}

				// date
				fullName = NS + ":date";
				node = productNode.SelectSingleNode(fullName, xmlnsManager);
				if (node != null)
				{
					productSpecification.Date = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
				}
			}
			catch { }
			return productSpecification;
		}

		// DataCoverage
		//           <cn:dataCoverage>
		//<gex:EX_GeographicBoundingBox>
		//    <gex:westBoundLongitude>111.6961483</gex:westBoundLongitude>
		//    <gex:eastBoundLongitude>112.4847778</gex:eastBoundLongitude>
		//    <gex:southBoundLatitude>31.9737778</gex:southBoundLatitude>
		//    <gex:northBoundLatitude>33.5992361</gex:northBoundLatitude>
		//</gex:EX_GeographicBoundingBox>
		//                <cn:DataCoverage id="uuid.5067b7d6-1d29-4ede-ac83-6596658527fd">
		//                    <cn:boundingPolygon>
		//                        <gml:Surface srsName="http://www.opengis.net/def/crs/epsg/4.4/4326">
		//                            <gml:patches>
		//                                <gml:PolygonPatch>
		//                                    <gml:exterior>
		//                                        <gml:LinearRing>
		//                                            <gml:posList>113.1457298 22.636467380952378 113.1457298 22.71014895238095 113.24181252380952 22.71014895238095 113.24181252380952 22.636467380952378 113.1457298 22.636467380952378 </gml:posList>
		//                                        </gml:LinearRing>
		//                                    </gml:exterior>
		//                                </gml:PolygonPatch>
		//                            </gml:patches>
		//                        </gml:Surface>
		//                    </cn:boundingPolygon>
		//                    <cn:optimumDisplayScale>10000</cn:optimumDisplayScale>
		//                </cn:DataCoverage>
		//            </cn:dataCoverage>

		private S100_DataCoverage DecodeDataCoverage(XmlNode node, XmlNamespaceManager xmlnsManager)
		{
			// Bounds come first from a boundingBox directly under the discovery node, then one
			// inside dataCoverage overwrites them. If neither exists, the bounds are built from
			// the polygon ring.
			S100_DataCoverage s100DataCoverage = new S100_DataCoverage();
			TryDecodeBoundingBox(node, xmlnsManager, s100DataCoverage);

			string fullName = NS + ":dataCoverage";
			XmlNode productCoverageNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (productCoverageNode != null)
			{
				try
				{
					fullName = NS + ":ID";
					XmlNode productNode = productCoverageNode.SelectSingleNode(fullName, xmlnsManager);
					if (productNode != null)
					{
						s100DataCoverage.ID = productNode.InnerText;
					}

					// This second attempt is inside the try, so a malformed inner bounding box
					// only stops the rest of the coverage decoding, not the whole dataset entry.
					TryDecodeBoundingBox(productCoverageNode, xmlnsManager, s100DataCoverage);

					//  boundingPolygon
					fullName = NS + ":boundingPolygon";
					XmlNode polygonNode = productCoverageNode.SelectSingleNode(fullName, xmlnsManager);
					// A missing boundingPolygon makes polygonNode null, and this call throws into
					// the catch, leaving LineString, Bounds and the scales unset. The pattern
					// .//gml:pos matches pos elements at any depth below the polygon.
					var positions = polygonNode.SelectNodes(".//gml:pos", xmlnsManager);
					string linestring = "";
					if (positions.Count > 0)
					{
						foreach (XmlNode position in positions)
						{
							// 如果是数字-注意单双数。交换 XY坐标位置
							var latandlong = position.InnerText.Trim().Split(' ');
							// Each gml:pos is read as "lat lon" and written as "lon lat": "22.63
							// 113.14" becomes "113.14 22.63 ". Parts after the second are dropped,
							// and a pos with fewer than two parts is skipped.
							if (latandlong.Length >= 2)
							{
								linestring += latandlong[1] + " " + latandlong[0] + " ";
							}
						}
					}
					else
					{
						// With no gml:pos elements, for example when a posList is used, all the
						// polygon's text is taken unchanged, with no coordinate swap.
						linestring = polygonNode.InnerText;
					}

					// Trim removes the space left after the last pair and any whitespace around
					// the posList text.
					s100DataCoverage.LineString = linestring.Trim();

					//兼容EHO S-100 ED3.0.0版本
					if (s100DataCoverage.Bounds == null)
					{
						// This runs only if neither bounding box set Bounds, and it gets the
						// rectangle from the ring's minimum and maximum coordinates.
						s100DataCoverage.Bounds = S100_Extent.CreateFromLineString(linestring);
					}

					//  optimumDisplayScale
					fullName = NS + ":optimumDisplayScale";
					XmlNode scaleNode = productCoverageNode.SelectSingleNode(fullName, xmlnsManager);
					// TryParse leaves a missing or non-integer scale, such as "1e4", at its
					// default without throwing.
					if (scaleNode != null && int.TryParse(scaleNode.InnerText, out int optScale))
					{
						s100DataCoverage.OptimumDisplayScale = optScale;
					}

					//  maximumDisplayScale
					fullName = NS + ":maximumDisplayScale";
					scaleNode = productCoverageNode.SelectSingleNode(fullName, xmlnsManager);
					if (scaleNode != null && int.TryParse(scaleNode.InnerText, out int maxScale))
					{
						s100DataCoverage.MaximumDisplayScale = maxScale;
					}

					//  minimumDisplayScale
					fullName = NS + ":minimumDisplayScale";
					scaleNode = productCoverageNode.SelectSingleNode(fullName, xmlnsManager);
					if (scaleNode != null && int.TryParse(scaleNode.InnerText, out int minScale))
					{
						s100DataCoverage.MinimumDisplayScale = minScale;
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler exceptionHandler = new ExceptionHandler(ex);
				}
			}
			return s100DataCoverage;
		}
		/// <summary>
		/// Reads the four sides by child position as west, east, south, north, and ignores the
		/// element names. The order of the children therefore matters. Fewer than four element
		/// children, or non-numeric text, throws to the caller.
		/// </summary>
		private void TryDecodeBoundingBox(XmlNode node, XmlNamespaceManager xmlnsManager, S100_DataCoverage dataCoverage)
		{
			string fullName = NS + ":boundingBox";
			XmlNode boundingBox = node.SelectSingleNode(fullName, xmlnsManager);
			if (boundingBox != null && boundingBox.HasChildNodes)
			{
				S100_Extent extent = new S100_Extent();
				extent.westBoundLongitude = double.Parse(boundingBox.ChildNodes[0].InnerText, CultureInfo.InvariantCulture);
				extent.eastBoundLongitude = double.Parse(boundingBox.ChildNodes[1].InnerText, CultureInfo.InvariantCulture);
				extent.southBoundLatitude = double.Parse(boundingBox.ChildNodes[2].InnerText, CultureInfo.InvariantCulture);
				extent.northBoundLatitude = double.Parse(boundingBox.ChildNodes[3].InnerText, CultureInfo.InvariantCulture);
				dataCoverage.Bounds = extent;
			}
		}

		/// <summary>
		/// Builds one S100_SupportFile for each S100_SupportFileDiscoveryMetadata child. Most
		/// fields are read without null checks, and the empty catch keeps whatever was read before
		/// the first missing or unparsable element.
		/// </summary>
		private void DecodeSupportFileDescoveryMeta(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
		{
			string fullName = NS + ":supportFileDiscoveryMetadata";
			XmlNode supportsNode = xmlDocument.DocumentElement.SelectSingleNode(fullName, xmlnsManager);
			if (supportsNode == null)
			{
				return;
			}
			fullName = NS + ":S100_SupportFileDiscoveryMetadata";

			var nodes = supportsNode.SelectNodes(fullName, xmlnsManager);
			// 可能存在多个元数据
			foreach (XmlNode fileNode in nodes)
			{
				S100_SupportFile s100Support = new S100_SupportFile();
				// The entry is added before the try, so even a support file that fails on its
				// first field appears in SupportFiles.
				this.SupportFiles.Add(s100Support);
				try
				{
					// fileName
					fullName = NS + ":fileName";
					s100Support.FileName = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// revisionStatus
					fullName = NS + ":revisionStatus";
					s100Support.RevisionStatus = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// editionNumber
					fullName = NS + ":editionNumber";
					s100Support.EditionNumber = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// issueDate
					fullName = NS + ":issueDate";
					XmlNode node = fileNode.SelectSingleNode(fullName, xmlnsManager);
					if (node != null)
					{
						s100Support.IssueDate = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture);
					}

					// dataType
					fullName = NS + ":dataType";
					s100Support.DataType = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// compressionFlag
					fullName = NS + ":compressionFlag";
					// Both a missing compressionFlag and text other than true or false throw here,
					// so digitalSignatureReference and the fields after it are left unset.
					s100Support.CompressionFlag = bool.Parse(fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText);


					//digitalSignatureReference
					fullName = NS + ":digitalSignatureReference";
					s100Support.DigitalSignatureReference = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					// 文件规格
					s100Support.SupportFileSpecification = DecodeSupportFileSpecificationDescoveryMeta(fileNode, xmlnsManager);

					//DigitalSignatureValues
					s100Support.DigitalSignatureValue = DecodeDigitalSignature(fileNode, xmlnsManager);

					//resourcePurpose
					fullName = NS + ":resourcePurpose";
					s100Support.ResourcePurpose = fileNode.SelectSingleNode(fullName, xmlnsManager).InnerText;


				}
				catch
				{
				}
			}
		}

		/// <summary>
		///      <cn:supportFileDiscoveryMetadata>
		///		<cn:S100_SupportFileDiscoveryMetadata>
		///			<eS100:fileName>190210.HDF5</eS100:fileName>
		///			<eS100:revisionStatus>ACTUAL</eS100:revisionStatus>
		///			<eS100:editionNumber>1</eS100:editionNumber>
		///			<eS100:issueDate>2019-09-02T00:00:00Z</eS100:issueDate>
		///			<eS100:dataType>inventory</eS100:dataType>
		///			<eS100:compressionFlag>false</eS100:compressionFlag>
		///			<eS100:digitalSignatureReference>RSA-SHA256</eS100:digitalSignatureReference>
		///			<eS100:supportFileSpecification>
		///				<eS100:name>188 Edition 1.0.0 Edition date: 2018-09-03 ISO/IEC 8211 encoding testing file</eS100:name>
		///				<eS100:version>1.1.0</eS100:version>
		///			</eS100:supportFileSpecification>
		///			<eS100:digitalSignatureValue>ousuMude3d6nSzwWdT+JVAf1NowBG1DtsHQqUzDOgRuYPZYBla9W4hpIXsNFhT20Hy2KY1N3K3wMf3SZn7SRsSp3/ZHUDbFKABI50QoCtpRXw2GQfHCyxft0bKdFbLOXsdG19Zh+Z55aP1/SN8ZpJfeCJDDOUnJ6b5wRKKJbpm8=</eS100:digitalSignatureValue>
		///			<eS100:resourcePurpose>navigation</eS100:resourcePurpose>
		///		</cn:S100_SupportFileDiscoveryMetadata>
		///	</cn:supportFileDiscoveryMetadata>
		/// </summary>
		private S100_SupportFileSpecification DecodeSupportFileSpecificationDescoveryMeta(XmlNode node, XmlNamespaceManager xmlnsManager)
		{
			// Returns null when there is no supportFileSpecification element. If name is missing,
			// the exception is swallowed and the partly filled object created before it is still
			// returned.
			S100_SupportFileSpecification s100Specificatin = null;
			try
			{
				string fullName = NS + ":supportFileSpecification";
				XmlNode prodNode = node.SelectSingleNode(fullName, xmlnsManager);
				if (prodNode != null)
				{
					s100Specificatin = new S100_SupportFileSpecification();

					fullName = NS + ":name";
					s100Specificatin.Name = prodNode.SelectSingleNode(fullName, xmlnsManager).InnerText;

					fullName = NS + ":version";
					XmlNode verNode = prodNode.SelectSingleNode(fullName, xmlnsManager);
					if (verNode != null)
					{
						s100Specificatin.Version = verNode.InnerText;
					}
				}
			}
			catch { }
			return s100Specificatin;
		}

		// Temporal Extent
		//<cn:temporalExtent>
		//	<gml:TimeInstant>
		//		<gml:timeInstantEnd>2019-08-15T00:00:00Z</gml:timeInstantEnd>
		//	</gml:TimeInstant>
		//</cn:temporalExtent>
		private S100_TemporalExtent DecodeTemporalExtent(XmlNode node, XmlNamespaceManager xmlnsManager)
		{
			// Looks for timeInstantBegin and timeInstantEnd only as direct children of the given
			// node, using the NS prefix. DateTime.TryParse uses the current culture here and
			// leaves a field unset when its text does not parse.
			S100_TemporalExtent s100Time = new S100_TemporalExtent();
			string fullName = NS + ":timeInstantBegin";
			XmlNode timeNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (timeNode != null)
			{
				if (DateTime.TryParse(timeNode.InnerText, out var time))
				{
					s100Time.TimeInstantBegan = time;
				}
			}
			fullName = NS + ":timeInstantEnd";
			timeNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (timeNode != null)
			{
				if (DateTime.TryParse(timeNode.InnerText, out var time))
				{
					s100Time.TimeInstantEnd = time;
				}
			}

			return s100Time;
		}

		// Extent 
		//<cn:boundingBox>
		//	<gex:westBoundLongitude>116.5573055555556</gex:westBoundLongitude>
		//	<gex:eastBoundLongitude>117.2606388888889</gex:eastBoundLongitude>
		//	<gex:southBoundLatitude>38.785361111111115</gex:southBoundLatitude>
		//	<gex:northBoundLatitude>39.42155555555556</gex:northBoundLatitude>
		//</cn:boundingBox>
		private S100_Extent DecodeExtent(XmlNode node, XmlNamespaceManager xmlnsManager)
		{
			// Finds each side by its gex name at any depth below node, so the child order does not
			// matter, unlike in TryDecodeBoundingBox. Invariant parsing reads "116.5573055555556"
			// the same under any culture, and a side that is missing or bad keeps the extent's
			// initial value.
			S100_Extent extent = new S100_Extent();
			string fullName = ".//gex:westBoundLongitude";
			XmlNode boundNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (boundNode != null)
			{
				if (double.TryParse(boundNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var westLong))
				{
					extent.westBoundLongitude = westLong;
				}
			}

			fullName = ".//gex:eastBoundLongitude";
			boundNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (boundNode != null)
			{
				if (double.TryParse(boundNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var eastLong))
				{
					extent.eastBoundLongitude = eastLong;
				}
			}

			fullName = ".//gex:southBoundLatitude";
			boundNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (boundNode != null)
			{
				if (double.TryParse(boundNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var southLat))
				{
					extent.southBoundLatitude = southLat;
				}
			}

			fullName = ".//gex:northBoundLatitude";
			boundNode = node.SelectSingleNode(fullName, xmlnsManager);
			if (boundNode != null)
			{
				if (double.TryParse(boundNode.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out var northLat))
				{
					extent.northBoundLatitude = northLat;
				}
			}
			return extent;
		}
	}
}
