/*
 * Flat display row for one transaction, with the type as a string and the product named by text.
 */
using System;

namespace Quamero.Data.DataViewModel
{
    public class TransactionViewModel
    {
        public string CustomerID { get; set; }
        public string ID { get; set; }
        public string Type { get; set; }
        public int Value { get; set; }
        public string Memo { get; set; }
        public DateTime DateTime { get; set; }
        public string Product { get; set; }
        public int ProductCost { get; set; }
    }
}
