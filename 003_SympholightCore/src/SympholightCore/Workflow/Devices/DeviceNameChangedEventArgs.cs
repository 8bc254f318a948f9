using System;

namespace SympholightCore.Workflow.Devices
{
    /// <summary>
    /// A device of the show got a new name: its id and the new name.
    /// </summary>
    internal sealed class DeviceNameChangedEventArgs : EventArgs
    {
        public DeviceNameChangedEventArgs(Guid deviceId, string name)
        {
            DeviceId = deviceId;
            Name = name;
        }

        public Guid DeviceId { get; }

        public string Name { get; }
    }
}
