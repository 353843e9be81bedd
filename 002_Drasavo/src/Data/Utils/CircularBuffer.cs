using System.Collections.Generic;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// Keeps the last N items pushed; when full, a push drops the oldest item.
    /// </summary>
    public class CircularBuffer<T>
    {
        private readonly int capacity;
        private readonly Queue<T> items;
        private readonly object locker = new object();

        public CircularBuffer(int capacity)
        {
            this.capacity = capacity;
            this.items = new Queue<T>(capacity);
        }

        public void Push(T item)
        {
            lock (locker)
            {
                if (items.Count == capacity)
                    items.Dequeue();
                items.Enqueue(item);
            }
        }

        /// <summary>
        /// The items held, oldest first.
        /// </summary>
        public T[] GetItems()
        {
            lock (locker)
            {
                return items.ToArray();
            }
        }
    }
}
