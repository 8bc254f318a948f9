/*
 * Sets one attribute on the single bus interface of a given type on a device, and restores the
 * previous value on undo; the value type is generic despite the name. Both directions look the
 * device and interface up again by ID and type, and do nothing if either is gone. The old value is
 * read right before each write, so after undo and redo it still holds what the interface had
 * before the most recent execute.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dmx;
using SympholightCore.ShowManagement.Persistence.SystemModel;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Command for setting any system device string attribute.
    /// </summary>
    public class SetSystemDeviceStringAttributeCommand<TValueType> : AbstractCommand
    {
        #region Private fields
        private readonly ISystemModel systemModel;
        private readonly Guid deviceId;
        private readonly IBusInterfaceType busInterfaceType;
        private readonly Torverex.Devices.Configuration.Attributes.AttributeDescriptor<TValueType> attributeDescriptor;
        private readonly TValueType newValue;
        /// <summary>
        /// Captured during execute immediately before the new value is written; undo writes it
        /// back.
        /// </summary>
        private TValueType oldValue;
        #endregion

        #region Constructors
        public SetSystemDeviceStringAttributeCommand(ISystemModel systemModel, Guid deviceId, IBusInterfaceType busInterfaceType, Torverex.Devices.Configuration.Attributes.AttributeDescriptor<TValueType> attributeDescriptor, TValueType newValue, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.systemModel = systemModel;
            this.deviceId = deviceId;
            this.busInterfaceType = busInterfaceType;
            this.attributeDescriptor = attributeDescriptor;
            this.newValue = newValue;
        }
        #endregion

        #region ICommand overrides

        protected override void ExecuteCore()
        {
            var device = systemModel.GetDevice(deviceId);
            // A null device short-circuits to a null interface through the null-conditional call.
            var busInterface = device?.FindSoleInterface(busInterfaceType);
            if (busInterface != null)
            {
                oldValue = busInterface.GetAttributeValue(attributeDescriptor);
                busInterface.SetAttributeValue(attributeDescriptor, newValue);
            }
        }

        protected override void UnExecuteCore()
        {
            var device = systemModel.GetDevice(deviceId);
            var busInterface = device?.FindSoleInterface(busInterfaceType);
            if (busInterface == null)
            {
                return;
            }

            busInterface.SetAttributeValue(attributeDescriptor, oldValue);
        }
        #endregion
    }
}
