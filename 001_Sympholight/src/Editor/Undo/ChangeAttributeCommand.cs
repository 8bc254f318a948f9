/*
 * Undoable command that sets one attribute on a device, bus or bus interface. The owner given at
 * construction serves only as a key: GetOwner resolves the matching element in the current model
 * on each call, and execute reads the old value just before writing the new one.
 */
using Sympholight.Undo;
using SympholightCore.Topology;
using System;

namespace Sympholight.Editor.Undo
{
    public class ChangeAttributeCommand : AbstractCommand
    {
        private readonly SystemModel _model;
        private readonly AttributedElement _owner;
        private readonly AttributeDescriptorBase _attributeDescriptor;

        private readonly object _newValue;

        private object _oldValue;

        public ChangeAttributeCommand(object value, AttributeAccessorBase attributeAccessor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _model = attributeAccessor.Model; // Need to use the model.
            _owner = attributeAccessor.Owner;
            _attributeDescriptor = attributeAccessor.Descriptor;
            _newValue = value;
        }

        protected override void ExecuteCore()
        {
            AttributedElement owner = GetOwner();
            // If the owner can no longer be found, execute changes nothing and stores no old
            // value.
            if (owner != null)
            {
                // Captured on every execute, so a redo records the value present at that time.
                _oldValue = owner.GetAttribute(_attributeDescriptor).GetValue();
                owner.GetAttribute(_attributeDescriptor).SetValue(_newValue);
            }
        }

        protected override void UnExecuteCore()
        {
            AttributedElement owner = GetOwner();
            if (owner != null)
            {
                owner.GetAttribute(_attributeDescriptor).SetValue(_oldValue);
            }
        }

        protected override bool CoreCanExecute()
        {
            return GetOwner() != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        public override String GetUndoDescription()
        {
            return "Changing property " + _attributeDescriptor.Identifier;
        }

        public override String GetRedoDescription()
        {
            return "Changing property " + _attributeDescriptor.Identifier;
        }

        /// <summary>
        /// Devices and buses are found by ID. A bus interface has no lookup of its own, so its
        /// position in its device's interface list is taken, the device is found by ID, and the
        /// interface at that position is returned. For example, the third interface of device D
        /// resolves to BusInterfaces[2] of the model's device D.
        /// </summary>
        private AttributedElement GetOwner()
        {
            if (_owner is SystemDevice)
            {
                return _model.GetDevice(_owner.ID);
            }
            else if (_owner is Bus)
            {
                return _model.GetBus(_owner.ID);
            }
            else
            {
                BusInterface busInterface = _owner as BusInterface;
                if (busInterface != null)
                {
                    int index = busInterface.Device.BusInterfaces.IndexOf(busInterface);
                    SystemDevice device = _model.GetDevice(busInterface.Device.ID);
                    if (device != null)
                    {
                        return device.BusInterfaces[index];
                    }
                }
            }
            return null;
        }
    }
}
