using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// A synchronization command waiting in a data synchronization handler's queue for the master.
    /// </summary>
    internal class QueuedSynchronizationCommand
    {
        public QueuedSynchronizationCommand(PersistentSynchronizationCommand command)
        {
            Command = command;
        }

        public PersistentSynchronizationCommand Command { get; }
    }
}
