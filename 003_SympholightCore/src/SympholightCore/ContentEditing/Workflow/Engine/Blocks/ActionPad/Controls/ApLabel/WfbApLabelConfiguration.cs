/*
 * Keeps an action pad label's visibility and text in step with a workflow block. Enable and text
 * input ports, or their block properties, are pushed to the label. Changes made on the label
 * itself are written to the enable and text output ports. The constructor subscribes to show-load
 * completion, engine start and the label's PropertyChanged, and OnDestroy removes those handlers
 * again. OnContentUpdated moves the PropertyChanged subscription when the label object is replaced
 * and applies the port and property values to the new one. RunInternal handles values that arrive
 * on the input ports while the workflow runs.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using A;

namespace SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel
{
    /// <summary>
    /// Represents a workflow block that provides the configuration capabilities of an action pad label control.
    /// </summary>
    internal sealed class WfbApLabelConfiguration : ContentRuntimeBlock<A.ApLabelImpl>
    {
        /// <summary>
        /// True only while RunInternal calls SetText with a value read from the text input port.
        /// OnContentObjectPropertyChanged checks it so that this text is not copied to the text
        /// output port. The flag is set and cleared on the same call path, so it only covers a
        /// PropertyChanged raised synchronously inside SetText.
        /// </summary>
        private bool _isSettingDynamicLabel;
        /// <summary>
        /// Show file manager whose FinishLoad event runs OnContentChanged. It is kept so OnDestroy
        /// can unsubscribe.
        /// </summary>
        private readonly IShowFileManager _sfm;
        /// <summary>
        /// Engine whose Started event also runs OnContentChanged. It is kept for the same
        /// unsubscribe in OnDestroy.
        /// </summary>
        private readonly IEngineCoreInternal _engine;

        public WfbApLabelConfiguration(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized owner,
            RuntimeContent content,
            Guid blockId,
            object blockConfigurationDescriptor,
            IShowFileManager sfm,
            IEngineCoreInternal engine,
            string targetId,
            WorkflowScheduleModes scheduleMode,
            Guid guid) : base(workflowModel, owner, ActionPadLabelBlockDescriptors.Definition, content, blockId, blockConfigurationDescriptor, scheduleMode, guid, targetId)
        {
            _sfm = sfm;
            _engine = engine;
            
            // The enable output starts at true. OnPropertyCreated, OnPortCreated and OnInitialized
            // write it again when they run.
            RuntimeDataPort<bool> dp = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
            // The port may be absent, so the null-conditional call skips the write instead of
            // throwing.
            dp?.SetValueFromOwner(this, true);

            // Both events send connected input port values to the label again, once after a show
            // finishes loading and once when the engine starts.
            _sfm.FinishLoad += OnContentChanged;
            _engine.Started += OnContentChanged;
            
            // Without a label (no target, or one of another kind) nothing is subscribed.
            if (Content != null)
            {
                Content.PropertyChanged += OnContentObjectPropertyChanged;
            }
        }

        /// <summary>
        /// Detaches the handlers the constructor attached, so the destroyed block no longer reacts
        /// to the label, the show file manager or the engine.
        /// </summary>
        protected override void OnDestroy()
        {
            if (Content != null)
            {
                Content.PropertyChanged -= OnContentObjectPropertyChanged;
            }

            base.OnDestroy();
            _sfm.FinishLoad -= OnContentChanged;
            _engine.Started -= OnContentChanged;
        }

        /// <summary>
        /// Applies only connected input ports; an unconnected enable or text input leaves the label
        /// unchanged. The values come from GetEnabledState and GetDynamicLabelText, which both
        /// prefer the block property over the port.
        /// </summary>
        private void OnContentChanged(object sender, EventArgs e)
        {
            // Content is null when the block has no matching label; nothing is written then.
            A.ApLabelImpl contentObject = Content;
            if (contentObject == null)
                return;

            // when the show has been loaded -> write output with property or port values
            RuntimePort port = GetPort(ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor);
            if (port != null && port.Connections.Count > 0)
            {
                contentObject.SetVisible(GetEnabledState());
            }

            port = GetPort(ActionPadLabelBlockDescriptors.TextInput.PortDescriptor);
            if(port != null && port.Connections.Count > 0)
            {
                contentObject.SetText(GetDynamicLabelText());
            }
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // Properties are matched by descriptor identifier. The cast below requires the enable
            // property to be a bool property.
            if (property.Descriptor.Identifier == ActionPadLabelBlockDescriptors.EnableInput.PropertyDescriptor.Identifier)
            {
                // when the "value" property has been create -> write value to the output port
                RuntimeBlockProperty<bool> enabled = (RuntimeBlockProperty<bool>) property;

                // Copies the enable property's first value to the enable output, so downstream
                // blocks see it before any change happens.
                RuntimeDataPort<bool> port = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                port?.SetValueFromOwner(this, enabled.Value);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            // when the "value" port has been created (reset) -> write to the output port
            if (port.PortDescriptor == ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor)
            {
                RuntimeDataPort valuePort = port as RuntimeDataPort;
                if (valuePort != null)
                {
                    // A recreated enable input copies its current value to the enable output
                    // through the untyped RuntimeDataPort.
                    RuntimeDataPort enablePort = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                    if (enablePort != null)
                    {
                        enablePort.SetValueFromOwner(this, valuePort.CurrentValue);
                    }
                }
            }
            else if (port.PortDescriptor == ActionPadLabelBlockDescriptors.TextInput.PortDescriptor)
            {
                // when the "text" port has been created -> write to the text output port
                RuntimeDataPort valuePort = port as RuntimeDataPort;
                if (valuePort != null)
                {
                    // Likewise, a recreated text input copies its current value to the text
                    // output.
                    RuntimeDataPort writeValuePort = GetPort<string, string>(ActionPadLabelBlockDescriptors.TextOutput);
                    if (writeValuePort != null)
                    {
                        writeValuePort.SetValueFromOwner(this, valuePort.CurrentValue);
                    }
                }
            }
        }

        /// <summary>
        /// This method is called, right after all blocks in the work flow have been instantiated, ports have been
        /// been created, connected and datas have been assigned to data ports.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Nothing is written when there is no label or it has no visible property.
            RuntimeProperty prop = Content?.GetProperty(ApRect.PropertyVisible);
            if (prop != null)
            {
                // Seeds the enable output from the label's actual visibility once everything is
                // connected. This replaces the constructor's default of true with what the label
                // really shows.
                RuntimeDataPort<bool> isVisibleDataPort = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                if (isVisibleDataPort != null)
                {
                    isVisibleDataPort.SetValueFromOwner(this, prop.Value);
                }
            }
        }

        /// <summary>
        /// Returns false only when there is no label or a port read fails; the initiator descriptor
        /// tells which port started the run. A run without an initiator or descriptor, or one on an
        /// output port outside rescheduling, changes nothing and returns true.
        /// </summary>
        protected override Boolean RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool hasSucceeded = false;

            A.ApLabelImpl contentObject = Content;
            if (contentObject != null)
            {
                hasSucceeded = true;
                if (initiator != null && initiatorDescriptor != null)
                {
                    if (initiatorDescriptor == ActionPadLabelBlockDescriptors.TextInput.PortDescriptor) // text has changed whilst running
                    {
                        _isSettingDynamicLabel = true;

                        RuntimeDataPort<string> outputPort = (RuntimeDataPort<string>)GetPort(ActionPadLabelBlockDescriptors.TextInput.PortDescriptor);
                        // Reads the value of the text input port. GetValue can report blocks that
                        // must run first.
                        hasSucceeded = outputPort.GetValue(outputPort, out string text, out waitingForBlocks);
                        // When blocks must run first, nothing is applied now; the caller receives
                        // the list through waitingForBlocks.
                        if ((hasSucceeded) && (waitingForBlocks == null))
                        {
                            contentObject.SetText(text);
                        }

                        // Cleared after every attempt, including a failed or waiting read, so
                        // later edits on the label reach the text output again.
                        _isSettingDynamicLabel = false;
                    }
                    else if (initiatorDescriptor == ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor) // enabled port has beed changed whilst running
                    {
                        RuntimeDataPort<bool> outputPort = (RuntimeDataPort<bool>)GetPort(ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor);
                        // Same pattern for the enable input: the label's visibility changes only
                        // after a successful read with no blocks to wait for.
                        hasSucceeded = outputPort.GetValue(outputPort, out bool enabled, out waitingForBlocks);
                        if ((hasSucceeded) && (waitingForBlocks == null))
                        {
                            contentObject.SetVisible(enabled);
                        }
                    }
                    else if (initiatorDescriptor == ActionPadLabelBlockDescriptors.EnableOutput)
                    {
                        // when the content object has been changed programmatically -> write back to the original data ports
                        if (_isRescheduling)
                        {
                            // Only while _isRescheduling, the label's current IsVisible is copied
                            // back to the enable output port.
                            RuntimeDataPort <bool> prtVisible = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                            prtVisible?.SetValueFromOwner(this, contentObject.Data.IsVisible);
                        }
                    }
                    else if (initiatorDescriptor == ActionPadLabelBlockDescriptors.TextOutput)
                    {
                        // when the content object has been changed programmatically -> write back to the original data ports
                        if (_isRescheduling)
                        {
                            // Only while _isRescheduling, the label's current Text is copied back
                            // to the text output port.
                            RuntimeDataPort<string> portText = GetPort<string, string>(ActionPadLabelBlockDescriptors.TextOutput);
                            portText?.SetValueFromOwner(this, contentObject.Data.Text);
                        }
                    }
                }
            }
            return(hasSucceeded);
        }

        /// <summary>
        /// Runs when the label object behind the block is replaced. It moves the PropertyChanged
        /// handler and applies values in a fixed order: first connected port values, then block
        /// properties. Because properties are applied last, they win over port values.
        /// </summary>
        protected override void OnContentUpdated(A.ApLabelImpl runtimeContentObject, A.ApLabelImpl newRuntimeContentObject)
        {
            base.OnContentUpdated(runtimeContentObject, newRuntimeContentObject);

            // The handler follows the label: it leaves the old one and is on the new one once.
            if (runtimeContentObject != null)
            {
                runtimeContentObject.PropertyChanged -= OnContentObjectPropertyChanged;
            }

            if (newRuntimeContentObject != null)
            {
                newRuntimeContentObject.PropertyChanged -= OnContentObjectPropertyChanged;
                newRuntimeContentObject.PropertyChanged += OnContentObjectPropertyChanged;

                // # update dynamic label with output port:
                RuntimeDataPort<string> textDataPort = (RuntimeDataPort<string>)GetPort(ActionPadLabelBlockDescriptors.TextInput.PortDescriptor);
                bool textSetByPort = false;
                if (textDataPort != null)
                {
                    // There is no break in this loop. With several string sources, each SetText
                    // overwrites the one before, so the value of the last connection stays. The
                    // visibility loop below stops at the first connection instead.
                    for (int i = 0; i < textDataPort.Connections.Count; i++)
                    {
                        WorkflowConnection<RuntimePort> connection = textDataPort.Connections[i];
                        if (connection.OutPort is RuntimeDataPort<string> outDataPort)
                        {
                            newRuntimeContentObject.SetText(outDataPort.CurrentValue);
                            textSetByPort = true;
                        }
                    }

                    // When no string source is connected, the new label's own text is published on
                    // the text output port instead.
                    if (!textSetByPort)
                    {
                        RuntimeDataPort<string> writeTextDataPort = GetPort<string, string>(ActionPadLabelBlockDescriptors.TextOutput);
                        writeTextDataPort?.SetValueFromOwner(this, newRuntimeContentObject.Data.Text);
                    }
                }

                // # update text offset by ports:
                var propText = GetProperty(ActionPadLabelBlockDescriptors.TextInput.PropertyDescriptor);
                // A text property is applied after the port value, so it overrides it. For
                // example, a port value of "Yo" followed by a property of "Hi" leaves the label
                // showing "Hi".
                if (propText is RuntimeBlockProperty<string> strProp)
                {
                    newRuntimeContentObject.SetText((string) strProp.Value);
                }

                // # update visibility with output port:
                RuntimeDataPort<bool> isVisibleDataPort = (RuntimeDataPort<bool>) GetPort(ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor);
                // Only connections whose out port is a bool data port count as a source for
                // visibility.
                bool isVisibleSetByPort = false;
                if (isVisibleDataPort != null)
                {
                    for (int i = 0; i < isVisibleDataPort.Connections.Count; i++)
                    {
                        WorkflowConnection<RuntimePort> connection = isVisibleDataPort.Connections[i];
                        if (connection.OutPort is RuntimeDataPort<bool> outDataPort)
                        {
                            newRuntimeContentObject.SetVisible(outDataPort.CurrentValue);
                            isVisibleSetByPort = true;
                            break; // nur der Wert des ersten Ports soll gesetzt werden auch wenn mehrere davon angeschlossen sind (weiterer ID 3816)
                        }
                    }

                    // Same fallback for visibility: the new label's IsVisible goes to the enable
                    // output port.
                    if (!isVisibleSetByPort)
                    {
                        RuntimeDataPort enablePort = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                        enablePort?.SetValueFromOwner(this, newRuntimeContentObject.Data.IsVisible);
                    }
                }
                
                // # update visible offset by ports:
                var propIsVisible = GetProperty(ActionPadLabelBlockDescriptors.EnableInput.PropertyDescriptor);
                // As with text, a bool enable property is applied last and overrides the value
                // from the port.
                if (propIsVisible is RuntimeBlockProperty<bool> boolProp)
                {
                    newRuntimeContentObject.SetVisible((bool) boolProp.Value);
                }
            }
        }

        /// <summary>
        /// A new connection on the enable or text input applies the current value at once, without
        /// waiting for the next run. Connections on other ports are ignored here.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            if (Content != null)
            {
                if (connection.InPort.PortDescriptor == ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor)
                {
                    Content.SetVisible(GetEnabledState());
                }
                else if (connection.InPort.PortDescriptor == ActionPadLabelBlockDescriptors.TextInput.PortDescriptor)
                {
                    Content.SetText(GetDynamicLabelText());
                }
            }
        }
        
        /// <summary>
        /// Editing the enable or text property applies it straight to the label. A property of
        /// another type is skipped by the as-casts.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (Content != null)
            {
                if (property.Descriptor.Identifier == ActionPadLabelBlockDescriptors.EnableInput.PropertyDescriptor.Identifier)
                {
                    RuntimeBlockProperty<bool> isEnabledProperty = property as RuntimeBlockProperty<bool>;
                    if (isEnabledProperty != null)
                    {
                        Content.SetVisible(isEnabledProperty.Value);
                    }
                }
                else if(property.Descriptor.Identifier == ActionPadLabelBlockDescriptors.TextInput.PropertyDescriptor.Identifier)
                {
                    RuntimeBlockProperty<string> stringProperty = property as RuntimeBlockProperty<string>;
                    if(stringProperty != null)
                    {
                        Content.SetText(stringProperty.Value);
                    }
                }
            }
        }
        
        /// <summary>
        /// Forwards changes made on the label to the matching output port, so downstream blocks see
        /// edits that came from the label itself. The owner check drops events for properties of an
        /// object other than the current label.
        /// </summary>
        private void OnContentObjectPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            if ((Content != null) && (Content == e.Value.OwnerObject))
            {
                if (e.Value.Description == Torverex.Content.ActionPad.Controls.ContentModel.ApLabel.PropertyText)
                {
                    // do not set the "real label" property and the "real label" port!
                    if (!_isSettingDynamicLabel) 
                    {
                        RuntimeDataPort<string> textPort = GetPort<string, string>(ActionPadLabelBlockDescriptors.TextOutput);
                        if (textPort != null)
                        {
                            RuntimeProperty property = e.Value;
                            textPort.SetValueFromOwner(this, property.Value);
                        }

                    }
                }
                else if (e.Value.Description == ApRect.PropertyVisible)
                {
                    // Visibility changes are forwarded without any flag check, unlike text
                    // changes.
                    RuntimeDataPort<bool> isVisibleDataPort = GetPort<bool, bool>(ActionPadLabelBlockDescriptors.EnableOutput);
                    if (isVisibleDataPort != null)
                    {
                        RuntimeProperty property = e.Value;
                        isVisibleDataPort.SetValueFromOwner(this, property.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the enable property's value if the block has one, otherwise the enable input
        /// port's current value, otherwise true. With neither a property nor a port, the result is
        /// true, the same as the constructor's default output.
        /// </summary>
        private bool GetEnabledState()
        {
            bool enabled = true;
            RuntimeBlockProperty<bool> prop = GetProperty(ActionPadLabelBlockDescriptors.EnableInput.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (prop != null)
            {
                enabled = prop.Value;
            }
            else
            {
                RuntimeDataPort<bool> enabledPort = (RuntimeDataPort<bool>)GetPort(ActionPadLabelBlockDescriptors.EnableInput.PortDescriptor);
                if (enabledPort != null)
                {
                    enabled = enabledPort.CurrentValue;
                }
            }

            return (enabled);
        }

        /// <summary>
        /// Same order as GetEnabledState: the text property, then the text input port's current
        /// value, otherwise an empty string. A null property or port value is passed on as null.
        /// </summary>
        private string GetDynamicLabelText()
        {
            string text = "";
            RuntimeBlockProperty<string> prop = GetProperty(ActionPadLabelBlockDescriptors.TextInput.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (prop != null)
            {
                text = prop.Value;
            }
            else
            {
                RuntimeDataPort<string> textPort = (RuntimeDataPort<string>)GetPort(ActionPadLabelBlockDescriptors.TextInput.PortDescriptor);
                if (textPort != null)
                {
                    text = textPort.CurrentValue;
                }
            }
            return (text);
        }
    }
}
