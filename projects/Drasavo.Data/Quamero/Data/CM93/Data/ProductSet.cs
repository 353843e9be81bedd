using System.Collections.Generic;

namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// The products of an exchange set's ._ID file: the base and its supplementaries by
    /// specification number (ProductDecoder).
    /// </summary>
    public class ProductSet
    {
        public Product Base { get; set; }

        public Dictionary<int, Product> Supplementaries { get; } = new Dictionary<int, Product>();
    }
}
