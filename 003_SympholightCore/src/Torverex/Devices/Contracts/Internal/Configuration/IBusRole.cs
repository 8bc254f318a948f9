using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// A role on a bus (e.g. master or slave) that device interfaces connect to.
    /// </summary>
    public interface IBusRole
    {
        IBus Bus { get; }

        IBusRoleDescriptor Description { get; }

        /// <summary>
        /// Gets the device interfaces connected to the role.
        /// </summary>
        IEnumerable<IBusInterface> Devices { get; }
    }
}
