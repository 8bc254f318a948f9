using System;
using System.Collections.Concurrent;
using System.Threading;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Hands the queued synchronization messages one after the other to their service, on a
    /// thread of its own, between Start and Stop; Stop drops what was not handled yet.
    /// </summary>
    internal sealed class TimeSynchronizationQueue : IDisposable
    {
        private readonly object _sync = new object();
        private BlockingCollection<TimeSynchronizationWorkItem> _items;
        private Thread _thread;

        internal void Start()
        {
            lock (_sync)
            {
                if (_thread != null)
                    return;
                var items = new BlockingCollection<TimeSynchronizationWorkItem>();
                _items = items;
                _thread = new Thread(() => Run(items)) { IsBackground = true, Name = "TimeSynchronization" };
                _thread.Start();
            }
        }

        internal void Stop()
        {
            Thread thread;
            lock (_sync)
            {
                thread = _thread;
                _thread = null;
                _items?.CompleteAdding();
                _items = null;
            }

            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        /// <summary>
        /// Dropped while the queue is stopped.
        /// </summary>
        internal void Enqueue(TimeSynchronizationWorkItem item)
        {
            lock (_sync)
            {
                if (_items != null && !_items.IsAddingCompleted)
                    _items.Add(item);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static void Run(BlockingCollection<TimeSynchronizationWorkItem> items)
        {
            foreach (var item in items.GetConsumingEnumerable())
                item.TimeSynchronization.ProcessMessage(item.Interface, item.Message);
        }
    }
}
