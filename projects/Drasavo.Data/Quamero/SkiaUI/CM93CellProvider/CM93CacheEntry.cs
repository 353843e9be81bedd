/*
 * Holds one cached cell's model, summary and client data, plus an age counter that CM93Cache uses
 * to choose which entries to evict.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Dictionary;
using System;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93CacheEntry
    {
        public const int InUse = -1;

        /// <summary>
        /// Set to InUse (-1) on any access; each Clean adds one, and only values above zero are
        /// eviction candidates.
        /// </summary>
        public int age = InUse;

        public CM93CellInfo Cell { get; set; }

        public IHOENCDataModel IHOModel { get; set; }

        public Summary Summary { get; set; }

        // Client can attach some stuff to the cache, typically featurebags or a skybox
        public object clientData;

        public void MarkInUse()
        {
            age = InUse;
        }


        public static int Compare(CM93CacheEntry lhs, CM93CacheEntry rhs)
        {
            return -lhs.age.CompareTo(rhs.age);
        }
    }
}
