/*
 * Reads a products file through InfoFile, turning each content line under :ENC into a Product
 * added to Products.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.ENC
{
	public class ProductsFile : InfoFile
	{
		const string cENCMarker = @":ENC";
		const string cECSMarker = @":ECS";
		const string cCONTENTMarker = @":CONTENT";

		List<Product> products = new List<Product>();

		public DateTime TimeStamp { get; private set; }
		public int Version { get; private set; }
		public ProductType Type { get; private set; }
		public List<Product> Products { get { return products; } }
		protected override bool HandleLine(string section, string content)
		{
			// A header line with no content is accepted only for :ENC or :ECS.
			if (string.IsNullOrEmpty(content)) return section == cENCMarker || section == cECSMarker;

			Product product = new Product(content);
			// Lines under :ECS are parsed into a Product but not kept; a line under any other
			// section is rejected.
			if (section == cENCMarker) Products.Add(product);
			else if (section == cECSMarker) ; //ECS Product
			else return false;
			return true;
		}
		protected override S63ErrorCode Validate(HashSet<string> sectionsProcessed, bool errorsEncountered)
		{
			// Reports NoError whatever the flag or sections passed in.
			return S63ErrorCode.NoError;
		}
	}
}
