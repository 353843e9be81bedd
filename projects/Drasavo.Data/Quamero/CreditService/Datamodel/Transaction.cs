/*
 * One credit, debit or balance entry. It is keyed by a partition string of customer, token type
 * and UTC year, and sorted by its UTC timestamp.
 */
using System;

namespace Quamero.CreditService.Datamodel
{
    public class Transaction
    {
        public Transaction()
        {

        }

        public Transaction(string customerID, TokenType tokenType)
        {
            this.SortKey = DateTime.UtcNow;            
            // The year segment comes from the UTC SortKey. Customer C1 with Training gives
            // C1_Training_ followed by the four-digit year.
            this.PartitionKey = CreatePartitionKey(customerID, tokenType, this.SortKey.ToString(Transaction.YearFormat));
            this.ID = Guid.NewGuid().ToString();
            this.TokenType = tokenType;

        }

        public static string CreatePartitionKey(string customerID, TokenType tokenType, string year)
        {
            return $"{customerID}_{tokenType}_{year}";
        }

        /// <summary>
        /// Returns only the first two underscore-separated segments: the customer ID and the
        /// TokenType name as a string. The year segment is dropped.
        /// </summary>
        public static (string, string) ParsePartitionKey(string partitionKey)
        {
            string[] splitArr = partitionKey.Split('_');

            return (splitArr[0], splitArr[1]);

        }

        public static string YearFormat = "yyyy";
        public static string YearMonthFormat = "yyyy-MM";


        public string PartitionKey { get; set; }
        public DateTime SortKey { get; set; }
        public TokenType TokenType { get; set; }
        public int ProductCost { get; set; }
        public TransactionType TransactionType { get; set; }
        public int Value { get; set; }

        public string Memo { get; set; }

        public string ID { get; set; }

    }
}
