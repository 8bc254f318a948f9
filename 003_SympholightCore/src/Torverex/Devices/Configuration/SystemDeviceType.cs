using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// A device type of the system model: a model (modelId, its name) of a manufacturer. The
    /// manufacturer is named by its identifier where it has one, else by its display name.
    /// Hidden types are registered but not offered for new devices.
    /// </summary>
    public class SystemDeviceType : ISystemDeviceType
    {
        public SystemDeviceType(string manufacturerDisplayName, string manufacturerId, string displayName, string type, string modelId,
            bool hidden, IEnumerable<object> descriptors, object icon)
        {
            ManufacturerDisplayName = manufacturerDisplayName ?? string.Empty;
            ManufacturerId = manufacturerId;
            DisplayName = displayName ?? modelId ?? string.Empty;
            TypeName = type;
            ModelId = modelId ?? string.Empty;
            Hidden = hidden;
            Descriptors = descriptors == null ? new List<object>() : new List<object>(descriptors);
            Icon = icon;
            ConnectedFunctionClasses = new DeviceFunctionClassCollection(connectedFunctionClasses);
        }

        public string Name => ModelId;

        public string Manufacturer => string.IsNullOrEmpty(ManufacturerId) ? ManufacturerDisplayName : ManufacturerId;

        public string ManufacturerDisplayName { get; }

        public string ManufacturerId { get; }

        public string DisplayName { get; }

        /// <summary>
        /// The kind of device (gadget) the type makes, if any.
        /// </summary>
        public string TypeName { get; }

        public string ModelId { get; }

        public bool Hidden { get; }

        public IReadOnlyList<object> Descriptors { get; }

        public object Icon { get; }

        public ILayoutDescriptor LayoutDescriptor { get; set; }

        public DeviceFunctionClassCollection ConnectedFunctionClasses { get; }

        public IEnumerable<IBusInterfaceDescriptor> BusInterfaces => Descriptors.OfType<IBusInterfaceDescriptor>();

        /// <summary>
        /// Adds a function class the type's functions have; one already there is not added again.
        /// </summary>
        internal void AddConnectedFunctionClass(DeviceFunctionClass functionClass)
        {
            if (functionClass != null && !connectedFunctionClasses.Contains(functionClass))
                connectedFunctionClasses.Add(functionClass);
        }

        private readonly List<DeviceFunctionClass> connectedFunctionClasses = new List<DeviceFunctionClass>();

        public override string ToString() => DisplayName;
    }
}
