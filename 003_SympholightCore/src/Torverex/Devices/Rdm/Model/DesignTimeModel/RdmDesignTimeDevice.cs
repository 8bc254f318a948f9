using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Torverex.Devices.Rdm.Model.DesignTimeModel
{
    /// <summary>
    /// An RDM device (or sub-device) of the show with the priority settings chosen for it.
    /// </summary>
    public sealed class RdmDesignTimeDevice
    {
        private readonly Dictionary<string, RdmDesignTimePrioritySetting> prioritySettings = new Dictionary<string, RdmDesignTimePrioritySetting>();

        public RdmDesignTimeDevice(ushort manufacturerId, uint deviceId, ushort subDeviceIndex, RdmDesignTimeModel model)
        {
            ManufacturerId = manufacturerId;
            DeviceId = deviceId;
            SubDeviceIndex = subDeviceIndex;
            Model = model;
            ReadOnlyPrioritySettings = new ReadOnlyDictionary<string, RdmDesignTimePrioritySetting>(prioritySettings);
        }

        public ushort ManufacturerId { get; }

        public uint DeviceId { get; }

        public ushort SubDeviceIndex { get; }

        public RdmDesignTimeModel Model { get; }

        /// <summary>
        /// The priority settings by RDM element identifier.
        /// </summary>
        public ReadOnlyDictionary<string, RdmDesignTimePrioritySetting> ReadOnlyPrioritySettings { get; }

        /// <summary>
        /// Adds a setting, replacing one for the same RDM element.
        /// </summary>
        public void AddDesignTimePrioritySetting(RdmDesignTimePrioritySetting setting)
        {
            prioritySettings[setting.RdmElementIdentifier] = setting;
        }
    }
}
