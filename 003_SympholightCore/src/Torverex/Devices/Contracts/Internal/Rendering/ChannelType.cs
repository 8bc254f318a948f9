namespace Torverex.Devices.Contracts.Internal.Rendering
{
    /// <summary>
    /// The kind of a device channel (red, green, blue, white, alpha, ...), known by its name.
    /// Channel types are compared by reference: each kind is one shared instance.
    /// </summary>
    public sealed class ChannelType
    {
        public ChannelType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
