using System;

namespace SympholightCore.DaliSL
{
    /// <summary>
    /// Names a DALI device of the show whose state changed, with its name as it is now.
    /// </summary>
    internal sealed class DaliDeviceStateChangedEventArgs : EventArgs
    {
        public DaliDeviceStateChangedEventArgs(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }
}
