/*
 * Result of a purchase: the voucher issued, the product cost, the remaining balance and whether it
 * succeeded.
 */
namespace Quamero.CreditService.Datamodel
{
    public class PurchaseResult
    {

        public string ProductID { get; set; }

        public string VoucherID { get; set; }

        public TokenType TokenType { get; set; }

        public int Cost { get; set; }
        public int Balance { get; set; }

        public bool Success { get; set; }
    }
}
