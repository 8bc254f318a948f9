using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A class of device functions, known by its name; each class exists once, so classes are
    /// compared by reference.
    /// </summary>
    public sealed class DeviceFunctionClass : IDeviceFunctionClass
    {
        public DeviceFunctionClass(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }
}
