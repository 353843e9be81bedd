/*
 * Checks how a Ledger for one customer id and token type turns transactions into a balance and a
 * per-month summary of credits and debits. Make builds each transaction for the ledger's own id
 * and token type, and Process reports whether it applied one. The summary comes back as JSON keyed
 * by year and month, and both tests read it and the balance after a series of Process calls.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using Quamero.CreditService.Datamodel;
using Xunit;

namespace Drasavo.Data.Tests.Part013
{
    public class LedgerTests
    {
        private static Transaction Make(TransactionType type, int value, DateTime when)
        {
            // SortKey carries the date that picks the month bucket: a credit dated in March lands
            // under "2024-03".
            return new Transaction("C1", TokenType.Training) { TransactionType = type, Value = value, SortKey = when };
        }

        [Fact]
        public void CreditsAndDebitsIntoTheMonthSummary()
        {
            var ledger = new Ledger("C1", TokenType.Training);
            var march = new DateTime(2024, 3, 10, 0, 0, 0, DateTimeKind.Utc);

            Assert.True(ledger.Process(Make(TransactionType.Credit, 10, march)));
            Assert.True(ledger.Process(Make(TransactionType.Debit, 4, march)));
            Assert.True(ledger.Process(Make(TransactionType.Credit, 5, march.AddMonths(1))));

            // 10 credited, minus 4 debited, plus 5 credited a month later, gives 11.
            Assert.Equal(11, ledger.Balance);
            var summary = JsonSerializer.Deserialize<Dictionary<string, Ledger.Summary>>(ledger.SummaryJson);
            Assert.Equal(10, summary["2024-03"].Credited);
            Assert.Equal(4, summary["2024-03"].Debited);
            Assert.Equal(5, summary["2024-04"].Credited);
            // The ledger id joins the customer id and the token type name with an underscore.
            Assert.Equal("C1_Training", ledger.ID);
        }

        [Fact]
        public void RefusesAnOverdraftAndNullAndLeavesTheLedgerAsItWas()
        {
            var ledger = new Ledger("C1", TokenType.RoutingQuery);
            var now = DateTime.UtcNow;
            ledger.Process(Make(TransactionType.Credit, 3, now));
            // Kept so the test can show that the refused calls below leave the summary unchanged.
            string summaryBefore = ledger.SummaryJson;

            // A debit of 4 against a balance of 3 is refused, so the balance and summary stay as
            // they were.
            Assert.False(ledger.Process(Make(TransactionType.Debit, 4, now)));
            Assert.False(ledger.Process(null));
            Assert.Equal(3, ledger.Balance);
            Assert.Equal(summaryBefore, ledger.SummaryJson);

            // A debit of the whole balance is allowed; a Balance transaction sets it outright.
            Assert.True(ledger.Process(Make(TransactionType.Debit, 3, now)));
            Assert.Equal(0, ledger.Balance);
            Assert.True(ledger.Process(Make(TransactionType.Balance, 7, now)));
            Assert.Equal(7, ledger.Balance);
        }
    }
}
