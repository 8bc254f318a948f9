using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// The function classes of a device type (what its functions are: light sources, faders...),
    /// in order; looked up by position or by name.
    /// </summary>
    public sealed class DeviceFunctionClassCollection : ReadOnlyCollection<DeviceFunctionClass>
    {
        public DeviceFunctionClassCollection(IList<DeviceFunctionClass> functionClasses)
            : base(functionClasses)
        {
        }

        /// <summary>
        /// The function class of that name; null when the type has none of that name.
        /// </summary>
        public DeviceFunctionClass this[string name] => Items.FirstOrDefault(functionClass => functionClass.Name == name);
    }
}
