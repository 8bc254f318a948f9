/*
 * Runtime block that links a content data object (base.EA, of type UNB) to workflow inputs and two
 * bool output ports. Block properties, port connections and port-triggered runs push text and bool
 * inputs into the data object through QA, MA and DA. The data object's visible and enabled state
 * comes back out on the UTB.bgh and UTB.bgg output ports. Event handlers are attached in the
 * constructor or in J when the data object is replaced, and detached in J and OnDestroy. An input
 * value is read from the block property when one exists, otherwise from the port.
 */
using System;
using System.Collections.Generic;

using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;

using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

using WorkflowResources.ActionScripting.Services;

namespace WorkflowResources.ActionScripting.ExtensionBlocks.Button
{
    internal sealed partial class XQB :
        HUB<UNB>
    {
        /// <summary>
        /// True only while RunInternal passes the UTB.K port value to the data object, and cleared
        /// right after that call.
        /// </summary>
        bool _applyingPropertyChange;

        public XQB(RuntimeWorkflowModel ownerWorkflow,
            INotifyInitialized notifyInitialized, 
            RuntimeContent runtimeContent, 
            Guid runtimeBlockId, 
            object userData,
            WorkflowScheduleModes scheduleMode,
            Guid refBlockId,
            string blockTargetId) :
            base(ownerWorkflow, notifyInitialized, UTB.H, runtimeContent, runtimeBlockId, userData, scheduleMode, refBlockId, blockTargetId)
        {
            // Content data may not exist yet at construction; in that case J attaches the handlers
            // when the data arrives.
            UNB data = base.EA;
            if (null != data)
            {
                AttachHandlers(data);
            }
        }

        protected override void OnDestroy()
        {
            UNB data = base.EA;
            if (null != data)
            {
                // Detached before base teardown so that content events no longer reach this block
                // once it is destroyed.
                DetachHandlers(data);
            }

            base.OnDestroy();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // Copies the initial value of an input property to its output port: UTB.F goes to
            // UTB.bgh and UTB.K goes to UTB.bgg. The direct cast throws if a property with that
            // identifier is not RuntimeBlockProperty<bool>.
            if (property.Descriptor.Identifier == UTB.F.PropertyDescriptor.Identifier)
            {
                RuntimeBlockProperty<bool> prop = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgh);
                if (null != dp)
                {
                    dp.SetValueFromOwner(this, prop.Value);
                }
            }
            else if (property.Descriptor.Identifier == UTB.K.PropertyDescriptor.Identifier)
            {
                RuntimeBlockProperty<bool> prop = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgg);
                if (null != dp)
                {
                    dp.SetValueFromOwner(this, prop.Value);
                }
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            // Does the same for ports as OnPropertyCreated: a newly created F or K input port
            // seeds the bgh or bgg output with its current value. Ports that are not data ports
            // are skipped by the 'as' cast.
            if (port.PortDescriptor == UTB.F.PortDescriptor)
            {
                RuntimeDataPort dataPort = port as RuntimeDataPort;
                if (null != dataPort)
                {
                    RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgh);
                    if (null != dp)
                    {
                        dp.SetValueFromOwner(this, dataPort.CurrentValue);
                    }
                }
            }
            else if (port.PortDescriptor == UTB.K.PortDescriptor)
            {
                RuntimeDataPort dataPort = port as RuntimeDataPort;
                if (null != dataPort)
                {
                    RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgg);
                    if (null != dp)
                    {
                        dp.SetValueFromOwner(this, dataPort.CurrentValue);
                    }
                }
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Update Visible based on the Torverex.Content property
            RuntimeDataPort visiblePort = GetPort<bool, bool>(UTB.bgh);
            // The EA?. makes prop null when there is no content data, and the visible output then
            // keeps its own current value.
            RuntimeProperty prop = base.EA?.GetProperty<bool, bool>(ApRect.PropertyVisible);
            if (null != visiblePort)
            {
                visiblePort.SetValueFromOwner(this, null != prop ? prop.Value : visiblePort.CurrentValue);
            }
            RuntimeDataPort enabledPort = GetPort<bool, bool>(UTB.bgg);
            if (null != enabledPort)
            {
                // Sets the enabled output to its own current value, so it is pushed again from the
                // owner after initialization.
                enabledPort.SetValueFromOwner(this, enabledPort.CurrentValue);
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool retVal = false;
            UNB data = base.EA;
            if (null != data)
            {
                retVal = true;
                // A run with no initiator or no descriptor forwards nothing but still reports
                // success.
                if (null != initiator && (null != initiatorDescriptor))
                {
                    if (UTB.bgd.PortDescriptor == initiatorDescriptor)
                    {
                        RuntimeDataPort<string> dp = GetPort(UTB.bgd.PortDescriptor) as RuntimeDataPort<string>;
                        if (null != dp)
                        {
                            data.QA(dp.CurrentValue);
                        }
                    }
                    else if (UTB.E.PortDescriptor == initiatorDescriptor)
                    {
                        RuntimeDataPort<string> dp = GetPort(UTB.E.PortDescriptor) as RuntimeDataPort<string>;
                        if (null != dp)
                        {
                            data.MA(dp.CurrentValue);
                        }
                    }
                    else if (UTB.I.PortDescriptor == initiatorDescriptor)
                    {
                        RuntimeDataPort<string> dp = GetPort(UTB.I.PortDescriptor) as RuntimeDataPort<string>;
                        if (null != dp)
                        {
                            data.DA(dp.CurrentValue);
                        }
                    }
                    else if (UTB.K.PortDescriptor == initiatorDescriptor)
                    {
                        RuntimeDataPort<bool> dp = GetPort(UTB.K.PortDescriptor) as RuntimeDataPort<bool>;
                        if (null != dp)
                        {
                            _applyingPropertyChange = true;
                            data.QA(dp.CurrentValue);
                            _applyingPropertyChange = false;
                        }
                    }
                    else if (UTB.bgg == initiatorDescriptor)
                    {
                        // Output Port
                        if (_isRescheduling)
                        {
                            RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgg);
                            dp?.SetValueFromOwner(this, ((ApButtonData)data.Data).IsEnabled);
                        }
                    }
                    else if (UTB.F.PortDescriptor == initiatorDescriptor)
                    {
                        RuntimeDataPort<bool> dp = GetPort(UTB.F.PortDescriptor) as RuntimeDataPort<bool>;
                        if (null != dp)
                        {
                            data.MA(dp.CurrentValue);
                            // While rescheduling, the visible input value is also copied directly
                            // to the visible output, so the output follows the input in the same
                            // run.
                            if (_isRescheduling)
                            {
                                RuntimeDataPort outp = GetPort<bool, bool>(UTB.bgh);
                                outp?.SetValueFromOwner(this, dp.CurrentValue);
                            }
                        }
                    }
                    else if (UTB.bgh == initiatorDescriptor)
                    {
                        if (_isRescheduling)
                        {
                            RuntimeDataPort dp = GetPort<bool, bool>(UTB.bgh);
                            dp?.SetValueFromOwner(this, ((ApRectData)data.Data).IsVisible);
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Replaces the content data object. Handlers come off the old object before base.J, and
        /// the new object gets handlers and current input values after it. For each input port,
        /// every connection's upstream value is pushed into the new data, one call per connection
        /// in connection order.
        /// </summary>
        protected override void J(UNB oldData, UNB newData)
        {
            if (null != oldData)
            {
                DetachHandlers(oldData);
            }

            base.J(oldData, newData);

            if (null != newData)
            {
                AttachHandlers(newData);
                RuntimeDataPort<string> sp = GetPort(UTB.bgd.PortDescriptor) as RuntimeDataPort<string>;
                if (null != sp)
                {
                    // Only connections whose upstream port is a string data port are used; other
                    // connections are skipped.
                    foreach (var connection in sp.Connections)
                    {
                        RuntimeDataPort<string> rdp = connection.OutPort as RuntimeDataPort<string>;
                        if (null != rdp)
                        {
                            newData.QA(rdp.CurrentValue);
                        }
                    }
                }

                RuntimeDataPort<string> tp = GetPort(UTB.E.PortDescriptor) as RuntimeDataPort<string>;
                if (null != tp)
                {
                    foreach (var connection in tp.Connections)
                    {
                        RuntimeDataPort<string> rdp = connection.OutPort as RuntimeDataPort<string>;
                        if (null != rdp)
                        {
                            newData.MA(rdp.CurrentValue);
                        }
                    }
                }

                RuntimeDataPort<string> up = GetPort(UTB.I.PortDescriptor) as RuntimeDataPort<string>;
                if (null != up)
                {
                    foreach (var connection in up.Connections)
                    {
                        RuntimeDataPort<string> rdp = connection.OutPort as RuntimeDataPort<string>;
                        if (null != rdp)
                        {
                            newData.DA(rdp.CurrentValue);
                        }
                    }
                }

                // Direct casts, unlike the string ports above: a port of another type throws
                // InvalidCastException, while a missing port gives null and is skipped.
                RuntimeDataPort<bool> vp = (RuntimeDataPort<bool>)GetPort(UTB.F.PortDescriptor);
                if (null != vp)
                {
                    foreach (var connection in vp.Connections)
                    {
                        RuntimeDataPort<bool> rdp = connection.OutPort as RuntimeDataPort<bool>;
                        if (null != rdp)
                        {
                            newData.MA(rdp.CurrentValue);
                        }
                    }
                }

                RuntimeDataPort<bool> ep = (RuntimeDataPort<bool>)GetPort(UTB.K.PortDescriptor);
                if (null != ep)
                {
                    foreach (var connection in ep.Connections)
                    {
                        RuntimeDataPort<bool> rdp = connection.OutPort as RuntimeDataPort<bool>;
                        if (null != rdp)
                        {
                            newData.QA(rdp.CurrentValue);
                        }
                    }
                }
            }
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            UNB data = base.EA;
            if (null != data)
            {
                // On a new connection, the value pushed comes from GetStringInput, GetVisible or
                // GetEnabled. These prefer the block property over the newly connected port.
                if (connection.InPort.PortDescriptor == UTB.bgd.PortDescriptor)
                {
                    data.QA(GetStringInput(UTB.bgd));
                }
                else if (connection.InPort.PortDescriptor == UTB.E.PortDescriptor)
                {
                    data.MA(GetStringInput(UTB.E));
                }
                else if (connection.InPort.PortDescriptor == UTB.I.PortDescriptor)
                {
                    data.DA(GetStringInput(UTB.I));
                }
                else if (connection.InPort.PortDescriptor == UTB.F.PortDescriptor)
                {
                    data.MA(GetVisible());
                }
                else if (connection.InPort.PortDescriptor == UTB.K.PortDescriptor)
                {
                    data.QA(GetEnabled());
                }
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            UNB data = base.EA;
            if (null != data)
            {
                // Forwards a changed property to the data object through the same calls used for
                // the matching port. A property whose runtime type does not match the pattern is
                // ignored without error.
                if (property.Descriptor.Identifier == UTB.F.PropertyDescriptor.Identifier)
                {
                    if (property is RuntimeBlockProperty<bool> visibleProp)
                    {
                        data.MA(visibleProp.Value);
                    }
                }
                else if (property.Descriptor.Identifier == UTB.K.PropertyDescriptor.Identifier)
                {
                    if (property is RuntimeBlockProperty<bool> enabledProp)
                    {
                        data.QA(enabledProp.Value);
                    }
                }
                else if (property.Descriptor.Identifier == UTB.bgd.PropertyDescriptor.Identifier)
                {
                    if (property is RuntimeBlockProperty<string> textprop)
                    {
                        data.QA(textprop.Value);
                    }
                }
                else if (property.Descriptor.Identifier == UTB.E.PropertyDescriptor.Identifier)
                {
                    if (property is RuntimeBlockProperty<string> upProp)
                    {
                        data.MA(upProp.Value);
                    }
                }
                else if (property.Descriptor.Identifier == UTB.I.PropertyDescriptor.Identifier)
                {
                    if (property is RuntimeBlockProperty<string> downProp)
                    {
                        data.DA(downProp.Value);
                    }
                }
            }
        }

        protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
        {
            base.OnPortDisconnected(ownPort, targetPort);

            UNB data = base.EA;
            if (null != data)
            {
                // Disconnecting a string input calls the matching QA, MA or DA with no argument.
                // Disconnecting the F or K bool input makes no call, so the data keeps its last
                // value.
                if (ownPort.PortDescriptor == UTB.bgd.PortDescriptor)
                {
                    data.QA();
                }
                else if (ownPort.PortDescriptor == UTB.E.PortDescriptor)
                {
                    data.MA();
                }
                else if (ownPort.PortDescriptor == UTB.I.PortDescriptor)
                {
                    data.DA();
                }
            }
        }

        /// <summary>
        /// Subscribes EA and BA to the data object's MA and QA events. PropertyChanged is
        /// subscribed on base.EA, not on the data parameter.
        /// </summary>
        void AttachHandlers(UNB data)
        {
            data.MA += new EventHandler(EA);
            data.QA += new EventHandler(BA);
            base.EA.PropertyChanged += OnContentPropertyChanged;
        }

        void DetachHandlers(UNB data)
        {
            data.MA -= new EventHandler(EA);
            data.QA -= new EventHandler(BA);
            // base.EA can be null here even when data is not, for example if the base has already
            // cleared it, so that unsubscribe is guarded separately.
            if (null != base.EA)
            {
                base.EA.PropertyChanged -= OnContentPropertyChanged;
            }
        }

        void OnContentPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> args)
        {
            // Check that the content object is our content object
            if (base.EA != null && base.EA == args.Value.OwnerObject)
            {
                // Check if the visible property changed
                if (args.Value.Description == ApRect.PropertyVisible)
                {
                    RuntimeDataPort visiblePort = GetPort<bool, bool>(UTB.bgh);
                    if (null != visiblePort)
                    {
                        RuntimeProperty prop = args.Value;
                        visiblePort.SetValueFromOwner(this, prop.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a string input, preferring the block property and falling back to the port. If
        /// neither exists, it returns "". For example, with no property and a port holding "abc",
        /// the result is "abc". A property that exists with a null Value returns null rather than
        /// falling back to the port.
        /// </summary>
        string GetStringInput(InterchangeableInputDescriptor descriptor)
        {
            string retVal = "";
            RuntimeBlockProperty<string> prop = base.BA(descriptor.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (null != prop)
            {
                retVal = prop.Value;
            }
            else
            {
                RuntimeDataPort<string> dp = GetPort(descriptor.PortDescriptor) as RuntimeDataPort<string>;
                if (null != dp)
                {
                    retVal = dp.CurrentValue;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the visible input, defaulting to true when neither the UTB.F property nor the port
        /// exists. The port is cast directly, so a port of another type throws.
        /// </summary>
        bool GetVisible()
        {
            bool retVal = true;
            RuntimeBlockProperty<bool> prop = base.BA(UTB.F.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (null != prop)
            {
                retVal = prop.Value;
            }
            else
            {
                RuntimeDataPort<bool> dp = (RuntimeDataPort<bool>)GetPort(UTB.F.PortDescriptor);
                if (null != dp)
                {
                    retVal = dp.CurrentValue;
                }

            }
            return retVal;
        }

        /// <summary>
        /// Reads the enabled input like GetVisible, but for UTB.K and with an 'as' cast. A port of
        /// another type therefore gives the default true instead of throwing.
        /// </summary>
        bool GetEnabled()
        {
            bool retVal = true;
            RuntimeBlockProperty<bool> prop = base.BA(UTB.K.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (null != prop)
            {
                retVal = prop.Value;
            }
            else
            {
                RuntimeDataPort<bool> dp = GetPort(UTB.K.PortDescriptor) as RuntimeDataPort<bool>;
                if (null != dp)
                {
                    retVal = dp.CurrentValue;
                }
            }
            return retVal;
        }
    }
}
