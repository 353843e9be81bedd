/*
 * Reads an INI-style product description into a ProductSet. The ID section becomes the base
 * product, and every other section becomes a supplementary product keyed by its specification
 * number. Decode reads the base first because each supplementary copies the base exchange set
 * name. Any exception is caught and its message stored, so a failure shows up as a false result
 * rather than a throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Data;

namespace Quamero.Data.CM93.Decoders
{
    public class ProductDecoder
    {
        public ProductSet Product { get; set; } = new ProductSet();

        /// <summary>
        /// Decode never clears this list, so after one failure every later call also returns false.
        /// </summary>
        public List<string> DecodeErrors = new List<string>();

        public bool Decode(Stream stream)
        {
            try
            {
                var ini = IniFile.OpenRead(stream);
                var id = ini.Section("ID");
                if (id == null)
                    throw new InvalidDataException("No 'ID' section");

                Product.Base = new Product {ProductSpecification = 1};
                WriteProduct("ID", id, Product.Base);
                foreach (var s in ini.Sections)
                {
                    if (s == "ID") continue;
                    var supplementary = new Product {ExchangeSetName = Product.Base.ExchangeSetName};
                    WriteProduct(s, ini.Section(s), supplementary);
                    Product.Supplementaries.Add(supplementary.ProductSpecification, supplementary);
                }
            }
            catch (Exception e)
            {
                DecodeErrors.Add(e.Message);
            }
            return DecodeErrors.Count == 0;
        }

        private void WriteProduct(string productId, Dictionary<string, string> section, Product product)
        {
            if (!section.TryGetValue("BaseName", out var baseName))
                baseName = Product.Base.ExchangeSetName;
            product.ExchangeSetName = baseName;

            if (productId.StartsWith("ProductID "))
            {
                // A section named 'ProductID 2' loses its ten-character prefix and gets
                // specification 2; other section names keep the value preset before the call.
                productId = productId.Remove(0, 10);
                product.ProductSpecification = int.Parse(productId);
            }

            if (section.TryGetValue("IssueNumber", out var issue))
                product.IssueNumber = int.Parse(issue);

            if (section.TryGetValue("Version", out var version))
            {
                // For example, '3.1' gives Version 3 and SubVersion 1. A value without a dot
                // throws and is reported as a decode error.
                var i = version.Split('.');
                product.Version = int.Parse(i[0]);
                product.SubVersion = int.Parse(i[1]);
            }

            product.IsCM93 = !section.ContainsKey("DataFormat");

            if (section.TryGetValue("C-MapSignatureBlock", out var signature))
                product.Signature = signature.Remove(0, 2);

            if (section.TryGetValue("Flags", out var flags))
                product.Flagset = (Product.Flags) Convert.ToUInt16(flags.Remove(0, 2), 16);
        }
    }
}
