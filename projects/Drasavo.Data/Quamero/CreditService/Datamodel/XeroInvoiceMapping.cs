/*
 * A request naming an agent, a contact and the licence orders to invoice, plus the record of one
 * invoice line linked to an order.
 */
using System;

namespace Quamero.CreditService.Datamodel
{
    public class GenerateInvoicesRequest
    {
        public GenerateInvoicesRequest()
        {
            
        }
       public string AgentID { get; set; }
       public string ContactID { get; set; }
       public string ContactName { get; set; }
       public System.Collections.Generic.List<string> LicenceOrderIDs { get; set; }
    }
    public class XeroInvoiceMapping
    {
        public string XeroInvoiceID { get; set; }
        public string XeroInvoiceNumber { get; set; }
        public string LineItemXeroID { get; set; }
        /// <summary>
        /// Being nullable, it stays null when no creation time is recorded, instead of defaulting
        /// to DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedAt { get; set; }

        public XeroInvoiceMapping()
        {
            
        }
    }
}
