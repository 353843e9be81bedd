/*
 * A voucher issued to a customer for one product. It carries its own GUID ID, timestamps, and
 * redemption and cancellation state.
 */
using System;

namespace Quamero.CreditService.Datamodel
{
    public class Voucher
    {
        private string id = Guid.NewGuid().ToString();

        public Voucher()
        {
        }

        /// <summary>
        /// Reads product.TokenType and product.ID, so product must not be null. Name is not copied
        /// from the product and stays null.
        /// </summary>
        public Voucher(string customerID, Product product, string memo)
        {
            this.CustomerID = customerID;
            this.TokenType = product.TokenType;
            this.ProductID = product.ID;
            this.Memo = memo;
            this.CreatedAt = DateTime.UtcNow;
        }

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

        public string CustomerID { get; set; }

        public TokenType TokenType { get; set; }

        public string ProductID { get; set; }

        public string Name { get; set; }

        public string Memo { get; set; }

        /// <summary>
        /// RedeemedAt and CancelledAt stay DateTime.MinValue until they are set. IsRedeemed and
        /// IsCancelled are set separately from them.
        /// </summary>
        public DateTime RedeemedAt { get; set; }

        public DateTime CancelledAt { get; set; }

        public DateTime CreatedAt { get; set; }

        public string TokenMeta { get; set; }

        public bool IsCancelled { get; set; }
        
        public bool IsRedeemed { get; set; }
    }
}
