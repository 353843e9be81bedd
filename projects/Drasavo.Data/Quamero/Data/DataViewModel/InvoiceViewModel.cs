/*
 * Display shapes for an invoice and a contact. Nullable ID, total and date stay null when the
 * source has no value.
 */
using System;
namespace Quamero.Data.DataViewModel
{
    public class InvoiceViewModel
    {
        public Guid? ID { get; set; }
        public string Description { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal? Total { get; set; }
        public string Currency { get; set; }
        public string Status { get; set; }
        public string Contact { get; set; }
        public DateTime? CreatedAt { get; set; }
    }
    public class ContactViewModel
    { 

        public Guid? ID { get; set; }
        public string Name { get; set; }

        public string AccountNumber { get; set; }

        public string Currency { get; set; }

    }


  
}
