using System;
using System.Globalization;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// Parses exactly and with the invariant culture. The first format is eight digits with no
    /// separators, the second is dash-separated. Any other shape throws FormatException, and null
    /// throws ArgumentNullException.
    /// </summary>
    public static class Conversion
    {
        const string csPrimarProductCatDateFormat = "yyyyMMdd";
        const string csNOAAProductCatDateFormat = "yyyy-MM-dd";

        public static DateTime PrimarToDate(string inStr)
        {
            return DateTime.ParseExact(inStr, csPrimarProductCatDateFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime NoaaToDate(string inStr)
        {
            return DateTime.ParseExact(inStr, csNOAAProductCatDateFormat, CultureInfo.InvariantCulture);
        }
    }

    public class ProductMapping
    {
        public ProductMapping(Product product, IS57ENC enc)
        {
            Product = product;
            ENC = enc;
        }

        public Product Product { get; set; }

        public IS57ENC ENC { get; set; }

    }

    public class CatalogMapping
    {
        public CatalogMapping(Drasavo.Data.S57.CatalogRecord record, IS57ENC enc)
        {
            CatalogRecord = record;
            ENC = enc;
        }

        public Drasavo.Data.S57.CatalogRecord CatalogRecord { get; set; }

        public IS57ENC ENC { get; set; }

    }

    public class PermitMapping
    {
        public PermitMapping(Drasavo.Data.ENC.ENCPermit encPermit, IENCPermit sqlPermit)
        {
            ENCPermit = encPermit;
            SQLPermit = sqlPermit;
        }

        public Drasavo.Data.ENC.ENCPermit ENCPermit { get; set; }

        public IENCPermit SQLPermit { get; set; }

    }

    /// <summary>
    /// Bounds are inclusive. An ENC with a null UsageBand never passes.
    /// </summary>
    public class UsageBandFilter
    {
        private readonly int min;
        private readonly int max;

        /// <summary>
        /// Get a predicate function that returns all usage bands <= the specified max
        /// </summary>
        /// <param name="maximum"></param>
        /// <returns>predicate function for the max usage band</returns>
        public static Predicate<IS57ENC> AtMost(int maximum)
        {
            // The lower bound is 0, so negative bands are excluded.
            return new Predicate<IS57ENC>(new UsageBandFilter(0, maximum).Test);
        }

        /// <summary>
        /// Get a predicate function that returns all usage bands >= the specified min
        /// </summary>
        /// <param name="minimum"></param>
        /// <returns>predicate function for the min usage band</returns>
        public static Predicate<IS57ENC> AtLeast(int minimum)
        {
            // The upper bound is fixed at 1000, so bands above it are excluded.
            return new Predicate<IS57ENC>(new UsageBandFilter(minimum, 1000).Test);
        }

        /// <summary>
        /// Get a precicate function that returns all usage bands between min and max, inclusive
        /// </summary>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <returns>predicate function for the min and max usage band</returns>
        public static Predicate<IS57ENC> InRange(int minimum, int maximum)
        {
            // If minimum is greater than maximum, nothing matches.
            return new Predicate<IS57ENC>(new UsageBandFilter(minimum, maximum).Test);
        }

        private UsageBandFilter(int minimum, int maximum)
        {
            min = minimum;
            max = maximum;
        }

        private bool Test(IS57ENC enc)
        {
            // The explicit null check comes first so that a missing band is rejected without
            // comparing against min or max.
            return enc.UsageBand != null && enc.UsageBand >= min && enc.UsageBand <= max;
        }
    }
}
