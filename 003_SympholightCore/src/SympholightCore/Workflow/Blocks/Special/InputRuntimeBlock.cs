/*
 * Writes values arriving at the input block into a chosen property of a content object. The object
 * comes from ContentObjectProperty, and the target property is selected by the
 * InputContentObjectPropertyDescriptorPropertyName block property; both are resolved as in the
 * output block. Writing happens only during runs. If the block has an execution input port, only a
 * run started by that port writes; otherwise only a run started by a data port does. The value is
 * taken from the block property named ValuePortName if one exists, or else from the current value
 * of the port with that name. It is then converted to the target property's type.
 */
using Torverex.Base.Data;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Special
{
    internal sealed partial class InputRuntimeBlock :
        RuntimeBlock
    {
        /// <summary>
        /// This block holds a reference to the object and releases it when the object is replaced
        /// or the block is destroyed.
        /// </summary>
        private RuntimeContentObject _contentObject;
        /// <summary>
        /// Target of writes; while null, CopyValue does nothing.
        /// </summary>
        private RuntimeProperty _property;

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_contentObject != null)
            {
                _contentObject.Release();
                _contentObject = null;
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == InputBlock.ContentObjectProperty)
            {
                var newContentObj = ((FeatureBlockProperty)property).Value;
                // An incoming object equal to the current one is released immediately, so only one
                // reference is kept.
                if (newContentObj != _contentObject)
                {
                    if (_contentObject != null)
                    {
                        _contentObject.Release();
                    }

                    _contentObject = newContentObj;

                    // The chosen property is looked up again on the new object.
                    _property = null;
                    // Without a selector, a selector value or an object, desc stays null and
                    // writing is disabled.
                    var desc = _contentObject?.Type.ContentClass.FindPropertyByIdentifier((GetProperty(ModelConstants.InputContentObjectPropertyDescriptorPropertyName) as RuntimeBlockProperty<StringDescriptionPair>)?.Value?.Id);
                    if (desc != null)
                    {
                        _property = _contentObject.GetProperty(desc);
                    }
                }
                else
                {
                    if (newContentObj != null)
                    {
                        newContentObj.Release();
                    }
                }
            }
            else if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                _property = null;

                // This can sometimes be null if creating designblock using code
                var desc = _contentObject?.Type.ContentClass.FindPropertyByIdentifier(((RuntimeBlockProperty<StringDescriptionPair>)property).Value?.Id);

                if (desc != null)
                {
                    _property = _contentObject.GetProperty(desc);
                }
            }
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                // Cleared first so a failed lookup cannot leave a property from an older selector.
                _property = null;

                // Can sometimes be null?? 
                if (_contentObject != null)
                {
                    var desc = _contentObject?.Type.ContentClass.FindPropertyByIdentifier(((RuntimeBlockProperty<StringDescriptionPair>)property).Value?.Id);
                    _property = desc == null ? null : _contentObject.GetProperty(desc);
                }
            }
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);

            if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                // Writing stays off until a selector is created again.
                _property = null;
            }
        }

        protected override bool RunInternal(
            object initiator,
            object initiatorDescriptor,
            RuntimePort remoteInitiator,
            out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks,
            ref bool blockRequestedReschedule)

        {
            waitingForBlocks = null;

            var port = initiator as RuntimeEventInPort;
            // The presence of an execution input port switches the block to explicit triggering.
            var isObjectSet = GetPort(WorkflowConstants.ExecutionInput) != null;

            // With an execution port, runs started by data changes do nothing; without one, only
            // data-port-initiated runs write, and other initiators such as null are ignored.
            if ((isObjectSet && port != null && port.PortDescriptor == WorkflowConstants.ExecutionInput) ||
                (!isObjectSet && initiator is RuntimeDataPort))
            {
                CopyValue();
            }

            return true;
        }

        private void CopyValue()
        {
            var propRef = _property;
            if (propRef == null)
            {
                return;
            }

            object value;
            var outPort = GetPort(ModelConstants.ValuePortName) as RuntimeDataPort;
            // A block property with this name takes precedence over the port's current value.
            var peer = GetProperty(ModelConstants.ValuePortName);
            if (peer != null)
            {
                value = peer.Value;
            }
            else if (outPort != null)
            {
                value = outPort.GetCurrentValue();
            }
            else
            {
                return;
            }

            // A property that holds no value yet takes the value in its declared runtime type.
            var desiredType = propRef.Value?.GetType() ?? propRef.Description.Type.RuntimeValueType;
            // Enums need Enum.ToObject because Convert.ChangeType cannot convert into an enum
            // type. A null input throws here.
            if (desiredType.IsEnum)
            {
                // Enum.ToObject accepts an integral value; for example, 2 becomes the member whose
                // value is 2.
                propRef.Value = Enum.ToObject(desiredType, value);
            }
            else
            {
                // Matching types are stored as they are. Example: a property holding int 5 given a
                // double 7.9 receives 8, because Convert.ChangeType rounds. A null value throws at
                // value.GetType().
                propRef.Value = desiredType != value.GetType() ? System.Convert.ChangeType(value, desiredType) : value;
            }
        }
    }
}
