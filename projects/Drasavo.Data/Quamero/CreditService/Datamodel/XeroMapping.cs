/*
 * Links one licence order to an IMO number and its invoice mappings.
 */
using System.Collections.Generic;


namespace Quamero.CreditService.Datamodel
{
    public class XeroMapping : IXeroMapping
    {
        public XeroMapping()
        {
            
        }

        /// <summary>
        /// Uses the licence order ID as ID and the class name XeroMapping as Key. Invoices stays
        /// null.
        /// </summary>
        public XeroMapping(string licenceOrderID)
        {
            this.ID = licenceOrderID;
            this.Key = this.GetType().Name;
        }
        public string Key { get; set; }
        public string ID { get; set; }




        public string ImoNumber { get; set; }



        public List<XeroInvoiceMapping> Invoices { get; set; }

    }
}
