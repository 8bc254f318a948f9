using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Interfaces.Dmx.Topology
{
    /// <summary>
    /// A DMX line of the system model: the master role is the controller port that sends it, the
    /// slave role the fixtures on it.
    /// </summary>
    public class DmxBus : Bus
    {
        /// <summary>
        /// Channels of one DMX universe.
        /// </summary>
        public const int DmxMaxCapacity = 512;

        /// <summary>
        /// Channels of one universe of an EPIX line.
        /// </summary>
        public const int EpixMaxCapacity = DmxMaxCapacity;

        // The roles and attributes are made before the type that lists them.
        public static readonly BusRoleDescriptor MasterRole = new BusRoleDescriptor("Master", cardinality: 1);

        public static readonly BusRoleDescriptor SlaveRole = new BusRoleDescriptor("Slave");

        public static readonly AttributeDescriptor<int> AttributeChannels = new AttributeDescriptor<int>("Channels", DmxMaxCapacity);

        public static readonly AttributeDescriptor<bool> AttributeIsEpix = new AttributeDescriptor<bool>("IsEpix", false);

        public static readonly AttributeDescriptor<bool> AttributeIsLocked = new AttributeDescriptor<bool>("IsLocked", false);

        public static readonly BusType Type = new BusType(nameof(DmxBus), new IBusRoleDescriptor[] { MasterRole, SlaveRole },
            new AttributeDescriptor[] { AttributeChannels, AttributeIsEpix, AttributeIsLocked });

        public DmxBus(SystemModel model, Guid id, string name)
            : base(model, Type, id, name)
        {
        }
    }
}
