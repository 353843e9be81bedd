/*
 * One product's token type, name and cost alongside its credited and debited token totals.
 */
using Quamero.CreditService.Datamodel;
namespace Quamero.Data.DataViewModel
{
    public class ServiceUsageViewModel
    {
       
        public TokenType ProductToken { get; set; }
        public string ProductName { get; set; }
        public int ProductCost { get; set; }
        public int CreditedTokens { get; set; }
        public int DebitedTokens { get; set; }

    }
}
