using Torverex.Devices.ENet.Protocol;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// A change a slave pushed to the master that the master has not confirmed yet.
    /// </summary>
    internal class UnconfirmedPushChange
    {
        public ENetSympholightPushChange PushChange { get; set; }

        public int RetryCounter { get; set; }

        public QueuedSynchronizationCommand Command { get; set; }
    }
}
