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

        /// <summary>
        /// Returns the item dropped to make room, or default when the buffer was not full.
        /// </summary>
        public T Push(T item)
        {
            lock (locker)
            {
                T dropped = items.Count == capacity ? items.Dequeue() : default;
                items.Enqueue(item);
                return dropped;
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
