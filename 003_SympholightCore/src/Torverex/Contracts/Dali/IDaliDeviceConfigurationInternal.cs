using System.Collections.Generic;

namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// The properties a device configuration sends to the device, by property ID.
    /// </summary>
    public interface IDaliDeviceConfigurationInternal
    {
        IReadOnlyDictionary<string, object> Properties { get; }
    }
}
