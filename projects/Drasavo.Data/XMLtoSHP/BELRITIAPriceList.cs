/*
 * Keeps UnitOfSale entries keyed by catalogue number and turns a unit's stored Duration XML
 * fragments into a map from number of months to a price string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;


namespace XMLtoSHP
{
    public class BELRITIAPriceList
    {
        public Dictionary<string, UnitOfSale> priceDictionary = new Dictionary<string, UnitOfSale>();
        public Dictionary<string, UnitOfSale> PriceDictionary => priceDictionary;

        /// <summary>
        /// A later item with the same catalogue number replaces the earlier one. A null catalogue
        /// number throws at the indexer and stops the loop partway through the list.
        /// </summary>
        public void Add(List<UnitOfSale> list)
        {
            foreach (var item in list)
            {
                PriceDictionary[item.catalogueNumber] = item;
            }
        }
        /// <summary>
        /// Pairs the i-th NumberOfMonths with the i-th RRP and appends the first Currency in the
        /// whole document to every price. For example, durations of 3 and 12 months with RRPs 10.00
        /// and 35.00 and currency GBP give {3:"10.00GBP", 12:"35.00GBP"}. An unknown code gives an
        /// empty map, and a repeated month keeps the later price. Mismatched counts or a
        /// non-integer month make it throw; the handler is called, and the entries added so far are
        /// returned.
        /// </summary>
        public Dictionary<int, string> LookUpPriceList(string productCode)
        {
            Dictionary<int, string> priceList = new Dictionary<int, string>();
            try
            {
                if (PriceDictionary.ContainsKey(productCode))
                {
                    UnitOfSale unitOfSale = PriceDictionary[productCode];

                    // The pricing text is a run of sibling Duration fragments, and XDocument.Parse
                    // needs a single root element.
                    XDocument doc = XDocument.Parse(String.Format("<Root>{0}</Root>", unitOfSale.pricing));
                    IEnumerable<XElement> elements = doc.Descendants("NumberOfMonths");
                    List<string> periodStr = new List<string>();
                    foreach (XElement period in elements)
                    {
                        periodStr.Add(period.Value);
                    }
                    IEnumerable<XElement> rrps = doc.Descendants("RRP");
                    List<string> rrpsStr = new List<string>();
                    foreach (XElement rrp in rrps)
                    {
                        rrpsStr.Add(rrp.Value);
                    }
                    IEnumerable<XElement> currencies = doc.Descendants("Currency");
                    for (int i = 0; i < elements.Count(); i++)
                    {
                        int periodIndex = Convert.ToInt32(periodStr[i]);
                        priceList[periodIndex] = rrpsStr[i] + currencies.FirstOrDefault().Value;
                    }
                }

                var count1 = priceList.Count();
                return priceList;
            }
            catch (Exception ex)
            {
                new Drasavo.Data.General.ExceptionHandler(ex);
            }

            return priceList;
        }
    }
}
