using System;
using Torverex.Contracts.Internal.Threading;

namespace SympholightServer
{
    /// <summary>
    /// Without a UI thread, actions run on the calling thread, one at a time.
    /// </summary>
    public sealed class SynchronizedActionTarget : ISynchronizationTarget
    {
        private readonly object syncRoot = new object();

        public void ExecuteSynchronized(Action action)
        {
            lock (this.syncRoot)
            {
                action();
            }
        }
    }
}
