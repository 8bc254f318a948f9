using System;
using Torverex.DistributedData;

namespace Torverex.Base
{
    /// <summary>
    /// Runs the program's background services on Windows: the pool of the instance repositories
    /// (which other platforms enable directly) runs from Start until Dispose.
    /// </summary>
    public sealed class ServiceRunner : IDisposable
    {
        private readonly InstanceRepositoryPool instanceRepositoryPool;

        public ServiceRunner(InstanceRepositoryPool instanceRepositoryPool)
        {
            this.instanceRepositoryPool = instanceRepositoryPool;
        }

        public void Start()
        {
            this.instanceRepositoryPool.IsEnabled = true;
        }

        public void Dispose()
        {
            this.instanceRepositoryPool.IsEnabled = false;
        }
    }
}
