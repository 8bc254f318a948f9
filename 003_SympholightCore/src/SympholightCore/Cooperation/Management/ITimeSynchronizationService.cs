using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Synchronizes the engine clock of this instance with the time master among the cooperating
    /// instances.
    /// </summary>
    internal interface ITimeSynchronizationService
    {
        /// <summary>
        /// Queues a message of another instance for the synchronization.
        /// </summary>
        void EnqueueMessage(LiveENet2InterfaceSympholight liveInterface, IENet2Message message);

        void OnManagedDevicesChanged(object sender, ListChangedEventArgs<SympholightCore.Cooperation.Model.ManagedCooperationDevice> args);

        /// <summary>
        /// Starts the synchronization anew (the queued messages are dropped).
        /// </summary>
        void Restart();
    }
}
