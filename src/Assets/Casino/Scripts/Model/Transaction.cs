/*
 * Keeps purchase transactions in list order and lets callers find, complete and reorder them by
 * receiptToken, compared ordinally and ignoring case. GetInCompleteTransaction returns the first
 * entry not marked complete, so when PutbackTransaction moves an entry to the end, the next call
 * can return a different one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Casino.Scripts.Model
{
    public class Transactions
    {
        public Transactions()
        {
            transactionList = new List<Transaction>() { };
        }
        public List<Transaction> transactionList { get; set; }

        /// <summary>
        /// Marks only the first entry whose token matches, and a token with no match leaves the
        /// list unchanged. Every entry needs a non-null receiptToken, because Equals is called on
        /// it.
        /// </summary>
        public void MarkTransactionComplete(string token)
        {
            foreach (var t in transactionList.Where((Transaction t) => { return t.receiptToken.Equals(token, StringComparison.OrdinalIgnoreCase); }))
            {
                t.complete = true;
                break;
            }
        }

        /// <summary>
        /// Returns null when the list is empty or every entry is complete.
        /// </summary>
        public Transaction GetInCompleteTransaction()
        {
            var result = transactionList.FirstOrDefault(transaction => { return !transaction.complete; });
            return result;
        }

        /// <summary>
        /// For example, with [A, B, C] and A's token, the list becomes [B, C, A], and the next
        /// GetInCompleteTransaction returns B if B is incomplete. An unknown token changes nothing.
        /// </summary>
        public void PutbackTransaction(string token)
        {
            int foundIndex = -1;
            for (int i = 0; i < transactionList.Count; i++)
            {
                if (transactionList[i].receiptToken.Equals(token, StringComparison.OrdinalIgnoreCase))
                {
                    foundIndex = i;
                    break;
                }
            }
            if (foundIndex == -1)
            {
                return;
            }
            var transaction = transactionList[foundIndex];
            transactionList.RemoveAt(foundIndex);
            transactionList.Add(transaction);
        }
    }

    public class Transaction
    {
        /// <summary>
        /// A new entry defaults to goodType "shop", the current UTC time and an incomplete state.
        /// </summary>
        public Transaction()
        {
            this.goodType = "shop";
            this.purchaseDateTime = DateTime.UtcNow;
            this.complete = false;
        }
        public string goodType;
        public bool complete;
        public string pbwTransactionId;
        public DateTime purchaseDateTime;
        public string receiptToken;
        public string transactionId;
    }
}
