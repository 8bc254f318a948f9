using System;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A device of the system model got a new name: its ID and the new name.
    /// </summary>
    public class AssetNameChangedEventArgs : EventArgs
    {
        public AssetNameChangedEventArgs(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
