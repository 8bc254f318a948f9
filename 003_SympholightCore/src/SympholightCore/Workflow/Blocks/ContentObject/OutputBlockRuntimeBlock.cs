/*
 * Keeps this block bound to one property of a content object and pushes that property's current
 * value into the block's input value port. The content object arrives through the
 * ContentObjectProperty block property, and the property to follow is chosen by the block property
 * named InputContentObjectPropertyDescriptorPropertyName. A change to either one resolves
 * _property again and then copies. Values are also copied on initialization and on every run. A
 * content-model change to the followed property is copied as well, but only while the block has no
 * execution input port. The block holds a reference on _contentObject and releases it when the
 * object is replaced or the block is destroyed.
 */
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.ContentObject
{
    internal sealed class OutputBlockRuntimeBlock :
        RuntimeBlock
    {
        /// <summary>
        /// Content object currently bound; this block holds its reference and gives it back before
        /// replacing it or on destroy.
        /// </summary>
        private RuntimeContentObject _contentObject;
        /// <summary>
        /// Model whose PropertyChanged event triggers copies outside of runs; it is subscribed in
        /// the constructor, so a null model fails there.
        /// </summary>
        private readonly RuntimeContent _daasContentModel;
        /// <summary>
        /// Property of _contentObject whose value is copied; while null, CopyValue does nothing.
        /// </summary>
        private RuntimeProperty _property;

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _contentObject?.Release();
            _contentObject = null;

            // Unsubscribes the handler attached in the constructor; this also throws if
            // the content model is null.
            _daasContentModel.PropertyChanged -= this.OnPropertyChanged;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == OutputBlock.ContentObjectProperty)
            {
                var newContentObj = ((FeatureBlockProperty)property).Value;
                // An incoming object equal to the current one is released at once, so the block
                // keeps a single reference to it.
                if (newContentObj != _contentObject)
                {
                    _contentObject?.Release();
                    _contentObject = newContentObj;
                    // The chosen property is looked up again on the new object.
                    _property = null;
                    // The identifier comes from the Id of the StringDescriptionPair selector
                    // property. A missing selector, a selector with no value, or no bound object
                    // leaves desc null and so _property null.
                    var desc = _contentObject?.Type.ContentClass.FindPropertyByIdentifier((GetProperty(ModelConstants.InputContentObjectPropertyDescriptorPropertyName) as RuntimeBlockProperty<Torverex.Base.Data.StringDescriptionPair>)?.Value?.Id);
                    if (desc != null)
                    {
                        _property = _contentObject.GetProperty(desc);
                    }
                }
                else
                {
                    newContentObj?.Release();
                }
            }
            else if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                _property = null;
                // Uses the changed selector's own value. With no content object bound yet,
                // _property stays null until ContentObjectProperty arrives.
                var desc = _contentObject?.Type.ContentClass.FindPropertyByIdentifier(((RuntimeBlockProperty<Torverex.Base.Data.StringDescriptionPair>)property).Value?.Id);
                if (desc != null)
                {
                    _property = _contentObject.GetProperty(desc);
                }
            }

            // Runs after every property change, including unrelated ones; it is harmless when
            // _property is null.
            CopyValue();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                _property = null;

                // With no object yet, resolution waits for the ContentObjectProperty branch of
                // OnPropertyChanged.
                if (_contentObject != null)
                {
                    var desc = _contentObject.Type.ContentClass.FindPropertyByIdentifier(((RuntimeBlockProperty<Torverex.Base.Data.StringDescriptionPair>)property).Value?.Id);
                    _property = desc == null ? null : _contentObject.GetProperty(desc);
                    CopyValue();
                }
            }
        }

        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);

            if (property.Descriptor.Identifier == ModelConstants.InputContentObjectPropertyDescriptorPropertyName)
            {
                // Removing the selector stops all copying until a selector is created again.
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

            // Each run copies afresh, so the port reflects the property at run time even if no
            // change event arrived.
            CopyValue();

            return true;
        }

        protected override void OnInitialized()
        {
            // Gives the port an initial value before the first run.
            CopyValue();
        }

        private void CopyValue()
        {
            var propRef = _property;
            if (propRef == null)
            {
                return;
            }

            var value = propRef.Value;

            // The value goes to the port named InputValuePortName; a missing port or one that is
            // not a data port skips the write without error.
            var inPort = GetPort(ObjectBlockConstants.InputValuePortName) as RuntimeDataPort;
            inPort?.SetValueFromOwner(this, value);
        }

        private void OnPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            // Ignores every property but the followed one. When an execution input port exists,
            // copying happens only through runs.
            if (e.Value == _property && GetPort(WorkflowConstants.ExecutionInput) == null)
            {
                CopyValue();
            }
        }

        public OutputBlockRuntimeBlock(
            RuntimeWorkflowModel workflowModel, 
            INotifyInitialized nofityInitialized, 
            Guid id, 
            object context, 
            RuntimeContent daasContentModel,
            WorkflowScheduleModes scheduleMode, 
            Guid workflowScheduleId)
            :
            base(workflowModel, nofityInitialized, OutputBlock.Type, id, context, scheduleMode, workflowScheduleId)
        {
            // The matching unsubscribe is in OnDestroy.
            _daasContentModel = daasContentModel;
            _daasContentModel.PropertyChanged += this.OnPropertyChanged;
        }
    }
}
