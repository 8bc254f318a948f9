/*
 * Connects a workflow block to an IFrameControl content object, so that an image's URL and
 * visibility can be driven by the workflow and read back from the control. Inward, values come
 * from the block's URL and visible properties or from data ports connected to those inputs, and
 * reach the control through UpdatedSource and UpdatedVisible. Outward, changes the control reports
 * through its PropertyChanged event go to the CurrentUrlPort and IsVisiblePort outputs. The only
 * state the block keeps is that event subscription on the current content object. The constructor
 * adds it, OnContentUpdated moves it between controls and OnDestroy removes it, so those three
 * places must stay in step.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Basic
{
    /// <summary>
    /// Block; Image.
    /// </summary>
    internal sealed class ImageBlock : ContentRuntimeBlock<IFrameControl>
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="model">
        /// Engine.
        /// </param>
        /// <param name="notify">
        /// Notification.
        /// </param>
        /// <param name="content">
        /// Content.
        /// </param>
        /// <param name="identifier">
        /// Identifier.
        /// </param>
        /// <param name="data">
        /// Data.
        /// </param>
        /// <param name="targetId">
        /// Target ID.
        /// </param>
        /// <param name="scheduleMode">
        /// Schedule mode.
        /// </param>
        /// <param name="runtimeId">
        /// Runtime ID.
        /// </param>
        public ImageBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notify,
            RuntimeContent content,
            Guid identifier,
            object data,
            string targetId,
            WorkflowScheduleModes scheduleMode,
            Guid runtimeId)
            : base(
                model,
                notify,
                ImageBlockType.BlockType,
                content,
                identifier,
                data,
                scheduleMode,
                runtimeId,
                targetId)
        {
            // IsVisiblePort starts out true before any property, port or control has given a
            // value. OnPropertyCreated, OnPortCreated, OnInitialized and OnContentUpdated may
            // overwrite it later. The null-conditional call skips the write when the block has no
            // such port.
            RuntimeDataPort<bool> visiblePort = this.GetPort(ImageBlockType.IsVisiblePort);
            visiblePort?.SetValueFromOwner(this, true);

            // Moved to a new control in OnContentUpdated and removed again in OnDestroy; until then
            // the content object's event keeps this block reachable.
            if (this.Content != null)
            {
                this.Content.PropertyChanged += this.OnContentPropertyChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// On destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            if (this.Content != null)
            {
                // The handler is removed before the base teardown runs, so the content object's
                // event no longer reaches this block once it is destroyed.
                this.Content.PropertyChanged -= this.OnContentPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// On property created.
        /// </summary>
        /// <param name="property">
        /// Property.
        /// </param>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // Properties are matched by descriptor identifier. Once the visible input's property
            // exists, its value replaces the constructor's default of true on IsVisiblePort.
            if (property.Descriptor.Identifier == ImageBlockType.VisibleInput.PropertyDescriptor.Identifier)
            {
                // This direct cast expects any property with this identifier to be a bool
                // property; a property of another type throws InvalidCastException here.
                RuntimeBlockProperty<bool> p = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort port = this.GetPort(ImageBlockType.IsVisiblePort);
                port?.SetValueFromOwner(this, p.Value);
            }
        }

        /// <summary>
        /// On port created.
        /// </summary>
        /// <param name="port">
        /// Port.
        /// </param>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            // Ports are matched by comparing descriptors with ==, while properties are matched by
            // their identifiers.
            if (port.PortDescriptor == ImageBlockType.VisibleInput.PortDescriptor)
            {
                // Ports that are not data ports are skipped. For data ports, the untyped
                // CurrentValue is copied to IsVisiblePort.
                RuntimeDataPort data = port as RuntimeDataPort;
                if (data != null)
                {
                    RuntimeDataPort p = this.GetPort(ImageBlockType.IsVisiblePort);
                    p?.SetValueFromOwner(this, data.CurrentValue);
                }
            }
        }

        /// <summary>
        /// On initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // If the content object has a Visible property, its value overwrites whatever
            // IsVisiblePort held before. If Content is null or has no such property, the earlier
            // value stays.
            RuntimeProperty property = this.Content?.GetProperty(ApRect.PropertyVisible);
            if (property != null)
            {
                RuntimeDataPort port = this.GetPort(ImageBlockType.IsVisiblePort);
                port?.SetValueFromOwner(this, property.Value);
            }
        }

        /// <summary>
        /// On property changed.
        /// </summary>
        /// <param name="property">
        /// Property.
        /// </param>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Property edits go straight to the control. With no content object the edit is
            // dropped here, and only OnContentUpdated applies the properties again to a new
            // control.
            var controlData = this.Content;
            if (controlData != null)
            {
                if (property.Descriptor.Identifier == ImageBlockType.VisibleInput.PropertyDescriptor.Identifier)
                {
                    // The as-casts skip a property whose value type does not match, without
                    // raising an error.
                    var p = property as RuntimeBlockProperty<bool>;
                    if (p != null)
                    {
                        controlData.UpdatedVisible(p.Value);
                    }
                }
                else if (property.Descriptor.Identifier == ImageBlockType.UrlInput.PropertyDescriptor.Identifier)
                {
                    var p = property as RuntimeBlockProperty<string>;
                    if (p != null)
                    {
                        controlData.UpdatedSource(p.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Run internal.
        /// </summary>
        /// <param name="initiator">
        /// Initiator.
        /// </param>
        /// <param name="initiatorDescriptor">
        /// Initiator descriptor.
        /// </param>
        /// <param name="remoteInitiator">
        /// Remote initiator.
        /// </param>
        /// <param name="waitingForBlocks">
        /// Waiting for.
        /// </param>
        /// <param name="blockRequestedReschedule">
        /// Requested reschedule.
        /// </param>
        /// <returns>
        /// Run completed.
        /// </returns>
        protected override bool RunInternal(
            object initiator,
            object initiatorDescriptor,
            RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks,
            ref bool blockRequestedReschedule)
        {
            // waitingForBlocks must be assigned on every path. It stays null unless the
            // visible-input branch gets blocks to wait for from GetValue.
            waitingForBlocks = null;
            // Without a content object the run reports false. With one it reports true, unless the
            // visible-input branch returns the result of GetValue instead.
            bool result = false;
            var controlData = this.Content;
            if (controlData != null)
            {
                result = true;
                // A run with no initiator or no initiator descriptor does nothing except report
                // success.
                if (initiator != null && initiatorDescriptor != null)
                {
                    if (initiatorDescriptor == ImageBlockType.UrlInput.PortDescriptor)
                    {
                        // A URL input change rereads the port's current value and hands it to the
                        // control. A port that is not a string data port is skipped.
                        RuntimeDataPort<string> port = this.GetPort(ImageBlockType.UrlInput.PortDescriptor) as RuntimeDataPort<string>;
                        if (port != null)
                        {
                            controlData.UpdatedSource(port.CurrentValue);
                        }
                    }
                    else if (initiatorDescriptor == ImageBlockType.VisibleInput.PortDescriptor)
                    {
                        // The visible input is pulled with GetValue, which may name blocks that
                        // have to run first. The control is updated only when the value is
                        // available and nothing is waiting; otherwise result and waitingForBlocks
                        // go back to the engine. This branch expects the visible input port to
                        // exist as a bool data port.
                        var outport = (RuntimeDataPort<bool>)this.GetPort(ImageBlockType.VisibleInput.PortDescriptor);
                        result = outport.GetValue(outport, out bool tempValue, out waitingForBlocks);
                        if (result && waitingForBlocks == null)
                        {
                            controlData.UpdatedVisible(tempValue);
                        }
                    }
                    else if (initiatorDescriptor == ImageBlockType.IsVisiblePort)
                    {
                        // Only while _isRescheduling is set is the output refreshed from the
                        // control's current data. Outside a reschedule this branch changes
                        // nothing.
                        if (this._isRescheduling)
                        {
                            RuntimeDataPort<bool> visiblePort = this.GetPort(ImageBlockType.IsVisiblePort);
                            visiblePort?.SetValueFromOwner(this, controlData.Data.IsVisible);
                        }
                    }
                    else if (initiatorDescriptor == ImageBlockType.CurrentUrlPort)
                    {
                        // Same rule for the URL output: only during a reschedule is it set from
                        // the control's current URL.
                        if (this._isRescheduling)
                        {
                            RuntimeDataPort<string> urlPort = this.GetPort(ImageBlockType.CurrentUrlPort);
                            urlPort?.SetValueFromOwner(this, controlData.Data.Url);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Post activate.
        /// </summary>
        /// <param name="oldControlData">
        /// Old data.
        /// </param>
        /// <param name="newControlData">
        /// New data.
        /// </param>
        protected override void OnContentUpdated(IFrameControl oldControlData, IFrameControl newControlData)
        {
            base.OnContentUpdated(oldControlData, newControlData);

            // The handler follows the control: it leaves the old one and is on the new one once.
            if (oldControlData != null)
            {
                oldControlData.PropertyChanged -= this.OnContentPropertyChanged;
            }

            // Changed control data
            if (newControlData != null)
            {
                // Removing the handler before adding it keeps a single subscription, even when the
                // new control is the object the constructor already subscribed to.
                newControlData.PropertyChanged -= this.OnContentPropertyChanged;
                newControlData.PropertyChanged += this.OnContentPropertyChanged;

                // Each string connection that feeds the URL input is applied in connection order,
                // so after this loop the control's source holds the last connection's value.
                var port = this.GetPort(ImageBlockType.UrlInput.PortDescriptor) as RuntimeDataPort<string>;
                if (port != null)
                {
                    for (int index = 0; index < port.Connections.Count; index++)
                    {
                        var conn = port.Connections[index];
                        RuntimeDataPort<string> rdp = conn.OutPort as RuntimeDataPort<string>;
                        if (rdp != null)
                        {
                            newControlData.UpdatedSource(rdp.CurrentValue);
                        }
                    }
                }

                // The port is looked up again, this time with a direct cast. Only the first string
                // connection is applied. If there is none, CurrentUrlPort is set from the
                // control's own URL instead.
                port = (RuntimeDataPort<string>)this.GetPort(ImageBlockType.UrlInput.PortDescriptor);
                if (port != null)
                {
                    bool fromProperty = true;
                    for (int index = 0; index < port.Connections.Count; index++)
                    {
                        var conn = port.Connections[index];
                        RuntimeDataPort<string> rdp = conn.OutPort as RuntimeDataPort<string>;
                        if (rdp != null)
                        {
                            newControlData.UpdatedSource(rdp.CurrentValue);
                            fromProperty = false;
                            break;
                        }
                    }

                    if (fromProperty)
                    {
                        var urlPort = this.GetPort(ImageBlockType.CurrentUrlPort);
                        urlPort?.SetValueFromOwner(this, newControlData.Data.Url);
                    }
                }

                // When the URL property exists, it is applied after the port values, so it makes
                // the last UpdatedSource call in this method. Example: one connection with value A
                // plus a property with value B gives the calls A, A, B.
                RuntimeBlockProperty<string> property =
                    (RuntimeBlockProperty<string>)this.GetProperty(ImageBlockType.UrlInput.PropertyDescriptor);
                if (property != null)
                {
                    newControlData.UpdatedSource(property.Value);
                }

                // Visibility follows the same order as the URL. The first bool connection is
                // applied; if there is none, IsVisiblePort is taken from the control. The visible
                // property, if it exists, is applied last.
                var portVisible = (RuntimeDataPort<bool>)this.GetPort(ImageBlockType.VisibleInput.PortDescriptor);
                if (portVisible != null)
                {
                    bool fromProperty = true;
                    for (int index = 0; index < portVisible.Connections.Count; index++)
                    {
                        var conn = portVisible.Connections[index];
                        RuntimeDataPort<bool> rdp = conn.OutPort as RuntimeDataPort<bool>;
                        if (rdp != null)
                        {
                            newControlData.UpdatedVisible(rdp.CurrentValue);
                            fromProperty = false;
                            break;
                        }
                    }

                    if (fromProperty)
                    {
                        var visiblePort = this.GetPort(ImageBlockType.IsVisiblePort);
                        visiblePort?.SetValueFromOwner(this, newControlData.Data.IsVisible);
                    }
                }

                var visibleProperty =
                    (RuntimeBlockProperty<bool>)this.GetProperty(ImageBlockType.VisibleInput.PropertyDescriptor);
                if (visibleProperty != null)
                {
                    newControlData.UpdatedVisible(visibleProperty.Value);
                }
            }
        }

        /// <summary>
        /// On port connected.
        /// </summary>
        /// <param name="connection">
        /// Connection
        /// </param>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            // A new connection on the URL or visible input applies the resolved value at once.
            // ResolveUrl and ShouldRender both read the block property before the port, so an
            // existing property still wins over the newly connected value.
            var controlData = this.Content;
            if (controlData != null)
            {
                if (connection.InPort.PortDescriptor == ImageBlockType.UrlInput.PortDescriptor)
                {
                    controlData.UpdatedSource(this.ResolveUrl());
                }
                else if (connection.InPort.PortDescriptor == ImageBlockType.VisibleInput.PortDescriptor)
                {
                    controlData.UpdatedVisible(this.ShouldRender());
                }
            }
        }

        /// <summary>
        /// Content object property changed.
        /// </summary>
        /// <param name="sender">
        /// Sender.
        /// </param>
        /// <param name="e">
        /// Event.
        /// </param>
        private void OnContentPropertyChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty> e)
        {
            IFrameControl controlData = this.Content;
            // Events are handled only when the changed property belongs to the current content
            // object; events from any other owner are ignored.
            if (controlData != null && controlData == e.Value.OwnerObject)
            {
                // The control's URL property maps to CurrentUrlPort and its Visible property maps
                // to IsVisiblePort. Values are passed through as untyped objects, and all other
                // properties are ignored.
                if (e.Value.Description == ApIFrame.PropertyUrl)
                {
                    var port = this.GetPort(ImageBlockType.CurrentUrlPort);
                    if (port != null)
                    {
                        RuntimeProperty p = e.Value;
                        port.SetValueFromOwner(this, p.Value);
                    }
                }
                else if (e.Value.Description == ApRect.PropertyVisible)
                {
                    var p = this.GetPort(ImageBlockType.IsVisiblePort);
                    if (p != null)
                    {
                        RuntimeProperty property = e.Value;
                        p.SetValueFromOwner(this, property.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Determine if the block requests to render.
        /// </summary>
        /// <returns>
        /// Requests to render.
        /// </returns>
        private bool ShouldRender()
        {
            // The result is true when neither the visible property nor the port exists. The
            // property is checked first, so when both exist the port's value is never read.
            bool shouldRender = true;
            var p = this.GetProperty(ImageBlockType.VisibleInput.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (p != null)
            {
                shouldRender = p.Value;
            }
            else
            {
                // This direct cast throws if a visible input port exists but is not a bool data
                // port.
                RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)this.GetPort(ImageBlockType.VisibleInput.PortDescriptor);
                if (port != null)
                {
                    shouldRender = port.CurrentValue;
                }
            }

            return shouldRender;
        }

        /// <summary>
        /// Resolve URL.
        /// </summary>
        /// <returns>
        /// Resolved URL.
        /// </returns>
        private string ResolveUrl()
        {
            // Same order as ShouldRender: the property value first, then the port's current value.
            // When neither exists, the initial value is returned unchanged.
            string result = "";

            var p = this.GetProperty(ImageBlockType.UrlInput.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (p != null)
            {
                result = p.Value;
            }
            else
            {
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)this.GetPort(ImageBlockType.UrlInput.PortDescriptor);
                if (port != null)
                {
                    result = port.CurrentValue;
                }
            }

            return result;
        }

        #endregion
    }
}
