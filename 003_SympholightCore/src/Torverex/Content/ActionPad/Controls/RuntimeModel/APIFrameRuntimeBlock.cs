/*
 * Keeps a workflow block and an embedded web-frame content object in step for two values, the URL
 * and the visibility flag. Values reach the object in three ways: block property changes in
 * OnPropertyChanged, input-port reads in RunInternal, and new connections in OnPortConnected.
 * Changes made on the object flow back the other way through RuntimeObject_PropertyChanged, which
 * republishes them on the block's URL and visibility out ports. That handler is attached in the
 * constructor and on each object swap, and it is detached in OnDestroy and from the outgoing
 * object. As a result, only the current object drives the out ports.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using DA = Torverex.Content.ActionPad.Controls.ContentModel.ApIFrame.DescriptorAdaptor;
using DO = Torverex.Content.ActionPad.Controls.ContentModel.ApIFrame.DescriptorAdaptor.DataOutPorts;
using PD = Torverex.Content.ActionPad.Controls.ContentModel.ApIFrame.DescriptorAdaptor.PropertyDescriptors;

namespace Torverex.Content.ActionPad.Controls.RuntimeModel
{
    internal sealed class APIFrameRuntimeBlock : RuntimeContentObjectBlock<APIFrameRuntimeContentObject>
    {
        #region Constructors

        public APIFrameRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel,
                                    INotifyInitialized parent,
                                    RuntimeContent runtimeContent,
                                    Guid blockId,
                                    object owner,
                                    string displayName,
                                    WorkflowScheduleModes scheduling,
                                    Guid scriptId) : base(runtimeWorkflowModel, parent, DA.Descriptor, runtimeContent, blockId,
                                                          owner, scheduling, scriptId, displayName)
        {
            // Seeds the visibility out port with true before any property, port or object value is
            // known, so downstream blocks read "visible" until one of the later callbacks
            // overrides it.
            GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, true);
            if (RuntimeObject != null)
            {
                // Removing the handler before adding it means it is subscribed at most once, even
                // if it was already attached to this object.
                RuntimeObject.PropertyChanged -= RuntimeObject_PropertyChanged;
                RuntimeObject.PropertyChanged += RuntimeObject_PropertyChanged;
            }
        }

        #endregion Constructors

        #region Protected Methods

        protected override void OnDestroy()
        {
            if (RuntimeObject != null)
            {
                // Detaching stops a destroyed block from writing to its out ports when the content
                // object changes later.
                RuntimeObject.PropertyChanged -= RuntimeObject_PropertyChanged;
            }
            base.OnDestroy();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // When the visibility property is created, its value is mirrored to the visibility out
            // port. The direct cast assumes this property is always created as a bool property.
            if (property.Descriptor.Identifier == PD.ContentVisible.PropertyDescriptor.Identifier)
            {
                var temp = (RuntimeBlockProperty<bool>)property;
                GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, temp.Value);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // A newly created visibility input port forwards its current value to the out port.
            // The out port therefore holds whichever of the property or the input port reported
            // last.
            if (port.PortDescriptor == PD.ContentVisible.PortDescriptor &&
                port is RuntimeDataPort dataPort)
            {
                GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, dataPort.CurrentValue);
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Once initialization finishes, the object's own visible property, if it has one,
            // overrides the value seeded in the constructor.
            RuntimeProperty property = RuntimeObject?.GetProperty(ApRect.PropertyVisible);
            if (property != null)
            {
                GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, property.Value);
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            APIFrameRuntimeContentObject runtimeObject = RuntimeObject;
            if (runtimeObject != null)
            {
                // A change is applied only when both the identifier and the value type match. Any
                // other property, or a type mismatch, leaves the object untouched.
                if (property.Descriptor.Identifier == PD.ContentVisible.PropertyDescriptor.Identifier &&
                    property is RuntimeBlockProperty<bool> property1)
                {
                    runtimeObject.IsVisible = property1.Value;
                }
                else if (property.Descriptor.Identifier == PD.Url.PropertyDescriptor.Identifier &&
                    property is RuntimeBlockProperty<string> property2)
                {
                    runtimeObject.Url = property2.Value;
                }

            }
        }

        #endregion Protected Methods


        #region Internal Methods

        /// <summary>
        /// Called when the block runs; initiatorDescriptor identifies the port that triggered the
        /// run. Returns false when there is no runtime object or the visibility input could not be
        /// read. A non-null waitingForBlocks tells the caller which upstream blocks must run first.
        /// </summary>
        protected override bool RunInternal(object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool retval = false;

            APIFrameRuntimeContentObject runtimeContentObject = RuntimeObject;
            if (runtimeContentObject != null)
            {
                // With an object present, the run counts as handled unless the visibility read
                // below fails. A null initiator or descriptor does nothing but still returns true.
                retval = true;
                if (initiator != null && initiatorDescriptor != null)
                {
                    if (initiatorDescriptor == PD.Url.PortDescriptor)
                    {
                        // The URL is taken from CurrentValue rather than GetValue, so this branch
                        // never reports waiting blocks.
                        RuntimeDataPort<string> port = GetPort(PD.Url.PortDescriptor) as RuntimeDataPort<string>;
                        if (port != null)
                        {
                            runtimeContentObject.Url = port.CurrentValue;
                        }
                    }
                    else if (initiatorDescriptor == PD.ContentVisible.PortDescriptor)
                    {
                        RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);

                        // Visibility is applied only when the read succeeded and nothing is
                        // pending. If upstream blocks are still pending, the list goes back to the
                        // caller through the out parameter and the object keeps its old
                        // visibility.
                        retval = port.GetValue(port, out bool value, out waitingForBlocks);
                        if (retval && waitingForBlocks == null)
                        {
                            runtimeContentObject.IsVisible = value;
                        }
                    }
                    else if (initiatorDescriptor == DO.ContentVisible.Descriptor)
                    {
                        // A run triggered by an out-port descriptor republishes the object's
                        // current data only while _isRescheduling is set; otherwise it does
                        // nothing.
                        if (_isRescheduling)
                        {
                            GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, runtimeContentObject.Data.IsVisible);
                        }
                    }
                    else if (initiatorDescriptor == DO.Url.Descriptor && _isRescheduling)
                    {
                        this.GetPort<string, string>(DO.Url.Descriptor)?.SetValueFromOwner(this, runtimeContentObject.Data.Url);
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Moves the change handler from the old object to the new one, then pushes the block's
        /// current inputs onto the new object. Connected port values are applied first and block
        /// property values second. When both exist, the object ends with the property value.
        /// </summary>
        protected override void OnChangingRuntimeObject(APIFrameRuntimeContentObject oldObject,
                                                        APIFrameRuntimeContentObject newObject)
        {
            base.OnChangingRuntimeObject(oldObject, newObject);
            if (oldObject != null)
            {
                oldObject.PropertyChanged -= RuntimeObject_PropertyChanged;
            }
            if (newObject != null)
            {
                newObject.PropertyChanged -= RuntimeObject_PropertyChanged;
                newObject.PropertyChanged += RuntimeObject_PropertyChanged;
                RuntimeDataPort<string> port = GetPort(PD.Url.PortDescriptor) as RuntimeDataPort<string>;
                if (port != null)
                {
                    // Assigns from every connected string out port in turn, so the last connection
                    // wins. The loop below applies the first connection again and stops there.
                    for (int i = 0; i < port.Connections.Count; i++)
                    {
                        if (port.Connections[i].OutPort is RuntimeDataPort<string> outPort)
                        {
                            newObject.Url = outPort.CurrentValue;
                        }
                    }
                }

                var port2 = (RuntimeDataPort<string>)GetPort(PD.Url.PortDescriptor);
                if (port2 != null)
                {
                    var isSet = true;
                    for (int i = 0; i < port2.Connections.Count; i++)
                    {
                        if (port2.Connections[i].OutPort is RuntimeDataPort<string> outPort)
                        {
                            newObject.Url = outPort.CurrentValue;
                            isSet = false;
                            break;
                        }
                    }

                    // With no connected upstream value, the URL out port is refreshed from the new
                    // object's own URL so downstream blocks see what the object holds.
                    if (isSet)
                    {
                        GetPort<string, string>(DO.Url.Descriptor)?.SetValueFromOwner(this, newObject.Data.Url);
                    }
                }

                // This is a direct cast, so a property registered under the URL descriptor with a
                // different type throws InvalidCastException instead of being skipped.
                var prop = (RuntimeBlockProperty<string>)GetProperty(PD.Url.PropertyDescriptor);
                if (prop != null)
                {
                    newObject.Url = prop.Value;
                }

                // Visibility follows the same pattern: the first connected bool out port sets it;
                // otherwise the object's own flag is published on the out port.
                var port3 = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);
                if (port3 != null)
                {
                    var isSet = true;
                    for (int i = 0; i < port3.Connections.Count; i++)
                    {
                        if (port3.Connections[i].OutPort is RuntimeDataPort<bool> outPort)
                        {
                            newObject.IsVisible = outPort.CurrentValue;
                            isSet = false;
                            break;
                        }
                    }

                    if (isSet)
                    {
                        this.GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, newObject.Data.IsVisible);
                    }
                }

                var prop3 = (RuntimeBlockProperty<bool>)GetProperty(PD.ContentVisible.PropertyDescriptor);
                if (prop3 != null)
                {
                    newObject.IsVisible = prop3.Value;
                }
            }
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            APIFrameRuntimeContentObject runtimeObject = RuntimeObject;
            if (runtimeObject != null)
            {
                // Only connections into the URL or visibility input ports change the object. Each
                // value is resolved through GetUrl or GetVisible, so a block property outranks the
                // newly connected port.
                if (connection.InPort.PortDescriptor == PD.Url.PortDescriptor)
                {
                    runtimeObject.Url = GetUrl();
                    return;
                }

                if (connection.InPort.PortDescriptor == PD.ContentVisible.PortDescriptor)
                {
                    runtimeObject.IsVisible = GetVisible();
                }
            }
        }

        /// <summary>
        /// Forwards the object's URL and visibility changes to the matching out ports. The
        /// OwnerObject check ignores events raised for any object other than the current one. For
        /// example, setting the object's URL to a new address pushes that address onto the URL out
        /// port.
        /// </summary>
        private void RuntimeObject_PropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            var runtimeObject = RuntimeObject;
            if (runtimeObject != null && runtimeObject == e.Value.OwnerObject)
            {
                if (e.Value.Description == ApIFrame.PropertyUrl)
                {
                    RuntimeDataPort port = GetPort<string, string>(DO.Url.Descriptor);
                    port?.SetValueFromOwner(this, e.Value.Value);
                }
                else if (e.Value.Description == ApRect.PropertyVisible)
                {
                    RuntimeDataPort port = GetPort<bool, bool>(DO.ContentVisible.Descriptor);
                    port?.SetValueFromOwner(this, e.Value.Value);
                }
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// The block property takes precedence over the input port, and the result defaults to true
        /// when neither exists. For example, a property of false with a port of true returns false.
        /// </summary>
        private bool GetVisible()
        {
            var retval = true;
            RuntimeBlockProperty<bool> prop = GetProperty(PD.ContentVisible.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (prop != null)
            {
                retval = prop.Value;
            }
            else
            {
                RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);
                if (port != null)
                {
                    retval = port.CurrentValue;
                }
            }

            return retval;
        }

        /// <summary>
        /// Uses the same lookup order as GetVisible and returns an empty string when neither the
        /// property nor the port exists. A null stored value is returned as null.
        /// </summary>
        private string GetUrl()
        {
            var retval = "";
            RuntimeBlockProperty<string> prop = GetProperty(PD.Url.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (prop != null)
            {
                retval = prop.Value;
            }
            else
            {
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)GetPort(PD.Url.PortDescriptor);
                if (port != null)
                {
                    retval = port.CurrentValue;
                }
            }

            return retval;
        }

        #endregion Private Methods
    }
}
