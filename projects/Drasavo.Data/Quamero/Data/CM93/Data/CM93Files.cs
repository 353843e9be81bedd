/*
 * Names the base data blob and five CM93_3 metadata files, and collects all six in a set for
 * membership tests.
 */
using System.Collections.Generic;

namespace Quamero.Data.CM93.Data
{
    public class CM93Files
    {
        public const string BaseBlob = "C01X01.DAT";
        public const string Area = "CM93_3.ARE";
        public const string Catalogue = "CM93_3.CAT";
        public const string Coverage = "CM93_3.COV";
        public const string Dictionary = "CM93_3.DCT";
        public const string Product = "CM93_3._ID";

        /// <summary>
        /// No comparer is given, so lookups use default string equality and are case-sensitive.
        /// </summary>
        public static readonly HashSet<string> Set = new HashSet<string>
        {
            BaseBlob,
            Area,
            Catalogue,
            Coverage,
            Dictionary,
            Product
        };
    }
}
