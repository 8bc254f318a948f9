namespace A
{
    using System;

    /// <summary>
    /// A device of the show was renamed: its ID and its new name.
    /// </summary>
    internal sealed class SystemDeviceNameChangedEventArgs : EventArgs
    {
        public SystemDeviceNameChangedEventArgs(Guid id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
