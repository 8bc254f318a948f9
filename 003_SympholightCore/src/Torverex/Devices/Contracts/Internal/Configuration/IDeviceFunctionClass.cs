namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A class of device functions (e.g. RGB fader, intensity fader), known by name.
    /// </summary>
    public interface IDeviceFunctionClass
    {
        string Name { get; }
    }
}
