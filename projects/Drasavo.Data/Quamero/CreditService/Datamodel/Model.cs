/*
 * Declares the shared contracts for invoice mappings, agent metadata and products. It also holds
 * the small request and key types and the token and transaction enums that the credit model builds
 * on.
 */
using System;
using System.Collections.Generic;

namespace Quamero.CreditService.Datamodel
{


    public interface IXeroMapping
    {
        string ID { get; set; }
        string Key { get; set; }
        string ImoNumber { get; set; }
        List<XeroInvoiceMapping> Invoices { get; set; }
    }

   

    public interface IAgentMeta
    {
        string ID { get; set; }
        string Key { get; }

        string XeroContactID { get; set; }

        bool IsConsolidatedInvoice { get; set; }
    }

    public interface IProduct
    {
        string ID { get; set; }
        int Cost { get; set; }
        DateTime CreatedAt { get; set; }
        string Name { get; set; }
        TokenType TokenType { get; set; }
        DateTime UpdatedAt { get; set; }
    }

    public class Credit
    {
        public string customerID { get; set; }

        public TokenType TokenType { get; set; }

        public int Value { get; set; }

        public string Memo { get; set; }

    }

    public class JWTTokenRequest
    {
        public JWTTokenRequest()
        {
            
        }
        public JWTTokenRequest(string voucherID, KeyValuePair<string, string>[] claims)
        {
            this.VoucherID = voucherID;
            this.ClaimsMeta = claims;
        }

        public string VoucherID { get; set; }


        public KeyValuePair<string, string>[] ClaimsMeta { get; set; }

        public DateTime Expiry { get; set; }


    }

    /// <summary>
    /// ID starts as a new GUID string and Key as the class name RSAKey. Every instance therefore
    /// shares one Key while its ID differs until it is overwritten.
    /// </summary>
    public class RSAKey
    {
        private string id = Guid.NewGuid().ToString();
        public RSAKey()
        {
            this.Key = typeof(RSAKey).Name;
        }

        public string Key { get; set; }

        public string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string XML { get; set; }

    }

    public class ProductRequest
    {
        public string CustomerID { get; set; }

        public string productID { get; set; }

        public string Memo { get; set; }

        public int Quantity { get; set; } = 1;
    }




    /// <summary>
    /// Ledger and Transaction keys embed these member names through string interpolation, so
    /// renaming a member changes the keys built for it.
    /// </summary>
    public enum TokenType
    {
        OEMAccess,
        Training,
        VesselFinderTracking,
        SupportSession,
        MonitoringZonesQuery,
        RoutingQuery        
    }

    /// <summary>
    /// Ledger.Process treats Balance as an outright overwrite of the balance. Credit and Debit
    /// adjust the balance instead.
    /// </summary>
    public enum TransactionType
    {
        Credit,
        Debit,
        Balance
    }
}
