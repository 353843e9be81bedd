using System.Collections.Concurrent;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Empties a bag in place, so holders of the same bag see it empty.
    /// </summary>
    public static class ConcurrentBagExtensions
    {
        public static void Clear<T>(this ConcurrentBag<T> bag)
        {
            T item;
            while (bag.TryTake(out item))
            {
            }
        }
    }
}
