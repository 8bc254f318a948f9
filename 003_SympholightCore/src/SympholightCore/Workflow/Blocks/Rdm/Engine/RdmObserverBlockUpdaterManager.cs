using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Rdm.Model;

namespace SympholightCore.Workflow.Blocks.Rdm.Engine
{
    /// <summary>
    /// Serves the RDM observer blocks of the running workflows: they observe the fixtures of a
    /// layout group through the system model (which DMX port a fixture is patched to) and the RDM
    /// run-time model (what was discovered there). One manager serves all observer blocks; it is
    /// disposed when the core stops.
    /// </summary>
    internal sealed class RdmObserverBlockUpdaterManager : IDisposable
    {
        public RdmObserverBlockUpdaterManager(ISystemModel systemModel, RdmModelManager rdmModelManager)
        {
            SystemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            RdmModelManager = rdmModelManager ?? throw new ArgumentNullException(nameof(rdmModelManager));
        }

        public ISystemModel SystemModel { get; }

        public RdmModelManager RdmModelManager { get; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
