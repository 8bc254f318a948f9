using System.Collections.Concurrent;

namespace SympholightCore
{
    /// <summary>
    /// Helpers for concurrent queues.
    /// </summary>
    internal static class ConcurrentQueueExtensions
    {
        /// <summary>
        /// Removes all items from the queue.
        /// </summary>
        public static void Clear<T>(this ConcurrentQueue<T> queue)
        {
            // Dequeues until empty; items enqueued concurrently during the loop may also be
            // removed.
            T item;
            while (queue.TryDequeue(out item))
            {
            }
        }
    }
}
