/*
 * Keeps one customer's token balance for one TokenType, a per-month record of credits and debits,
 * and the vouchers issued for that ledger. Every balance change goes through Process. Process
 * locks the instance and passes the transaction to the credit or debit handler according to its
 * TransactionType. The monthly record lives in SummaryJson. Each credit or debit deserializes it,
 * updates the entry for the transaction's SortKey month and serializes it again.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
namespace Quamero.CreditService.Datamodel
{
    public class Ledger
    {
        /// <summary>
        /// Holds one month's totals inside SummaryJson. YearMonth repeats the dictionary key the
        /// entry is stored under.
        /// </summary>
        public class Summary
        {
            public string YearMonth { get; set; }
            public int Credited { get; set; }
            public int Debited { get; set; }
        }

        /// <summary>
        /// Joins the customer ID and the enum member's name, so customer C1 with Training gives
        /// C1_Training. Renaming a TokenType member changes the key.
        /// </summary>
        public static string Key(string customerID, TokenType tokenType)
        {
           
            return $"{customerID}_{tokenType}";
        }
        /// <summary>
        /// Created together with the ledger. VoucherDic has no setter, so callers add vouchers to
        /// this one dictionary in place.
        /// </summary>
        private ConcurrentDictionary<string, Voucher> voucherDic = new ConcurrentDictionary<string, Voucher>();
        public Ledger()
        {

        }

        /// <summary>
        /// Sets the starting balance of zero by running a Balance transaction through Process
        /// instead of assigning Balance directly.
        /// </summary>
        public Ledger(string customerID, TokenType tokenType)
        {
            this.CustomerID = customerID;
            this.TokenType = tokenType;

            var token = new Transaction(customerID, tokenType)
            {
                TransactionType = TransactionType.Balance,
                Value = 0
            };
            this.Process(token);
        }

        public string ID
        {
            get
            {
                return Key(this.CustomerID, this.TokenType);
            }
        }
        public string CustomerID { get; set; }

        public TokenType TokenType { get; set; }

        public int Balance { get; set; }

        public string SummaryJson { get; set; }

        /// <summary>
        /// Returns false for a null transaction or for a type with no case below. A Balance
        /// transaction overwrites the balance and leaves SummaryJson untouched.
        /// </summary>
        public bool Process(Transaction transaction)
        {
            bool success = false;

            if(transaction != null)
            {
                // Holding the lock makes each balance update and each SummaryJson
                // read-modify-write finish before another Process call on this ledger starts.
                lock (this)
                {
                    switch (transaction.TransactionType)
                    {
                        case TransactionType.Credit:
                            return ProcessCreditTransaction(transaction);                            
                        case TransactionType.Debit:
                            return ProcessDebitTransaction(transaction);                            
                        case TransactionType.Balance:

                            this.Balance = transaction.Value;
                            return true;
                    }
                }
                

            }


            return success;
        }

        /// <summary>
        /// Always succeeds and adds the value without any limit. A null SummaryJson is treated as
        /// an empty map, so two credits of 10 and 5 in one month leave Credited at 15.
        /// </summary>
        private bool ProcessCreditTransaction(Transaction transaction)
        {
            this.Balance += transaction.Value;

            var key = transaction.SortKey.ToString(Transaction.YearMonthFormat);

            if (this.SummaryJson == null)
            {
                this.SummaryJson = "{}";

            }

            var summaryDic = JsonSerializer.Deserialize<Dictionary<string, Summary>>(this.SummaryJson);

            if (summaryDic.ContainsKey(key))
            {
                summaryDic[key].Credited += transaction.Value;
            }
            else
            {

                var summary = new Summary()
                {
                    YearMonth = key,
                    Credited = transaction.Value
                };

                summaryDic.Add(summary.YearMonth, summary);

            }


            this.SummaryJson = JsonSerializer.Serialize<Dictionary<string, Summary>>(summaryDic);




            return true;
        }

        /// <summary>
        /// A debit equal to the balance is allowed: a balance of 5 debited by 5 ends at 0. A debit
        /// of 6 returns false and changes neither the balance nor the summary.
        /// </summary>
        private bool ProcessDebitTransaction(Transaction transaction)
        {
            //Verify transaction as per balance

            if (this.Balance >= transaction.Value)
            {
                this.Balance -= transaction.Value;


                var key = transaction.SortKey.ToString(Transaction.YearMonthFormat);

                if (this.SummaryJson == null)
                {
                    this.SummaryJson = "{}";

                }

                var summaryDic = JsonSerializer.Deserialize<Dictionary<string, Summary>>(this.SummaryJson);

                if (summaryDic.ContainsKey(key))
                {
                    summaryDic[key].Debited += transaction.Value;
                }
                else
                {

                    var summary = new Summary()
                    {
                        YearMonth = key,
                        Debited = transaction.Value
                    };

                    summaryDic.Add(summary.YearMonth, summary);

                }


                this.SummaryJson = JsonSerializer.Serialize<Dictionary<string, Summary>>(summaryDic);

                return true;
            }

            return false;
        }

        public ConcurrentDictionary<string, Voucher> VoucherDic
        {
            get { return this.voucherDic; }
        }


    }
}
