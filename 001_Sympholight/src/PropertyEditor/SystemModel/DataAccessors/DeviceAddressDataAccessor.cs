/*
 * Edits a device's start address in the property grid and, when accepted, adds wire removal, the
 * attribute change and an address update to one transaction through the address editor's undo
 * manager. When the target's owner is a bus interface connected to a bus, the new address must
 * keep the device's whole footprint inside the bus's channel count; otherwise the change is logged
 * and dropped. Without such a connected bus the change is applied unchecked.
 */
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    using System;
    using System.ComponentModel;
    
    using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Interfaces.Dmx.Topology;

    using log4net;

    using Sympholight.Commands;
    using Sympholight.Commands.Devices;
    using Sympholight.Commands.Wires;

    public class DeviceAddressDataAccessor : DevicePropertyDataAccessor
    {
        /// <summary>
        /// The _log.
        /// </summary>
        private ILog _log = LogManager.GetLogger(Reflection.RealDeclaringType);
        private readonly AddressEditor _addressEditor;
        private readonly WireModel _wireModel;
        private readonly object _target;

        /// <summary>
        /// The editor supplies both the undo manager and the focus callback handed to the base
        /// accessor; the target is kept to reach its owning bus interface.
        /// </summary>
        public DeviceAddressDataAccessor(object target, PropertyDescriptor desc, string category, AddressEditor editor, string displayName, WireModel wireModel, bool isMergeable = true, string description = null)
            : base(target, desc, category, editor.UndoRedoManager, editor.SetFocus, displayName, isMergeable, description)
        {
            _addressEditor = editor;
            _wireModel = wireModel;
            _target = target;
        }

        protected override object ValueInternal
        {
            get => base.ValueInternal;

            set
            {
                if (AttributeAccessor != null )
                {
                    // Only a target that is an int attribute accessor whose owner is a connected
                    // bus interface gets the range check below.
                    var busInterface = _target as IAttributeAccessor<int>;

                    bool temperaryAddressChange = false;

                    if (busInterface?.Owner is Torverex.Devices.Contracts.Internal.Configuration.IBusInterface iBusInterface 
                        && iBusInterface.BusConnection != null)
                    {
                        var bus = iBusInterface.BusConnection.Bus;
                        if (bus != null)
                        {
                            // Footprint minus one is the offset of the device's last channel from
                            // its start address.
                            var footprint = ((IAttributeAccessor<int>)((IAttributedElement)iBusInterface).FindAttribute(DmxSlaveBusInterface.Footprint)).Value -1;
                            var busChannels = ((IAttributeAccessor<int>)((IAttributedElement)bus).FindAttribute(DmxBus.AttributeChannels.Identifier)).Value;

                            // A non-int value on a connected bus skips both branches, so nothing
                            // is applied and nothing is logged.
                            if (value is int newValue)
                            {
                                // Example: start 500 with footprint 16 gives 500 + 15 = 515, which
                                // exceeds a 512-channel bus and is rejected; start 497 ends at 512
                                // and passes.
                                var finalStartAddress = newValue + footprint;
                                if (finalStartAddress <= busChannels && finalStartAddress > 0 && newValue > 0)
                                {
                                    temperaryAddressChange = true;
                                }
                                else
                                {
                                    _log.Warn(string.Format("The new start address '{0}' is not valid.", value));
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no bus interface owner or no bus connection there is nothing to
                        // check against, so the change goes ahead.
                        temperaryAddressChange = true;
                    }

                    if (temperaryAddressChange )
                    {
                        try
                        {
                            Guid deviceID = ((IAttributedElement)((Torverex.Devices.Contracts.Internal.Configuration.IBusInterface)AttributeAccessor.Owner).Device).ID;

                            // Commands are added in this order: drop the device's incoming wire,
                            // write the new address, recompute addresses of connected devices,
                            // then commit them as one transaction.
                            UndoRedoManager.CreateTransaction("Edit start address", "Edit start address")
                                .Add(new RemoveIncomingWire(new System.Collections.Generic.List<Guid>
                                    {deviceID}, _addressEditor, _wireModel, SetFocus))
                                .Add(new ChangeAttributeCommand(value, AttributeAccessor,
                                    SetFocus,true))
                                .Add(new UpdateConnectedAddressesCommand(_addressEditor, deviceID, SetFocus))
                                .Commit();
                        }
                        catch (Exception e)
                        {
                            // Errors, such as an accessor owner that is not a bus interface
                            // failing the cast above, are logged rather than thrown.
                            _log.Error("Error during start address change.", e);
                        }
                    }
                }
            }
        }
    }
}
