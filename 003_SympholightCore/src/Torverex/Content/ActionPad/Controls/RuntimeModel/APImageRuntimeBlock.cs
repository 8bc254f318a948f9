/*
 * Keeps a workflow block and an image content object in step for visibility and an image path. A
 * path is an item display name, matched case-insensitively against the media manager's items; the
 * matching item, or null, is assigned to the object. Values reach the object from block
 * properties, input-port reads in RunInternal and new connections. Object changes return to the
 * visibility and path out ports through RuntimeObject_PropertyChanged, which is attached in the
 * constructor and on each object swap and removed in OnDestroy and from the outgoing object.
 * Lookups that fail are reported through _notifier in most paths.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Content;
using DA = Torverex.Content.ActionPad.Controls.ContentModel.ApImage.DescriptorAdaptor;
using PD = Torverex.Content.ActionPad.Controls.ContentModel.ApImage.DescriptorAdaptor.PropertyDescriptors;
using DO = Torverex.Content.ActionPad.Controls.ContentModel.ApImage.DescriptorAdaptor.DataOutPorts;

namespace Torverex.Content.ActionPad.Controls.RuntimeModel
{
    internal sealed class APImageRuntimeBlock : RuntimeContentObjectBlock<APImageRuntimeContentObject>
    {
        public APImageRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel,
                                   INotifyInitialized parent, 
                                   RuntimeContent runtimeContent, 
                                   Guid blockId, 
                                   object owner, 
                                   string displayName,
                                   WorkflowScheduleModes scheduling, 
                                   Guid scriptId,
                                   MediaManager mediaManager) 

            : base(runtimeWorkflowModel, parent, ApImage.DescriptorAdaptor.Descriptor, runtimeContent, blockId, 
                   owner, scheduling, scriptId, displayName)
        {
            _mediaManager = mediaManager;
            // The visibility out port starts at true until a property, port or object value
            // replaces it.
            GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, true);
            if (RuntimeObject != null)
            {
                RuntimeObject.PropertyChanged -= RuntimeObject_PropertyChanged;
                RuntimeObject.PropertyChanged += RuntimeObject_PropertyChanged;
            }
        }

        protected override void OnDestroy()
        {
            if (RuntimeObject != null)
            {
                RuntimeObject.PropertyChanged -= RuntimeObject_PropertyChanged;
            }

            base.OnDestroy();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor.Identifier == PD.ContentVisible
                                                  .PropertyDescriptor.Identifier)
            {
                // The direct cast assumes the visibility property is created as a bool property.
                var temp = (RuntimeBlockProperty<bool>)property;
                GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, temp.Value);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // A newly created visibility or path input port forwards its current value to the
            // matching out port.
            if (port.PortDescriptor == PD.ContentVisible
                                          .PortDescriptor)
            {
                if (port is RuntimeDataPort ports)
                {
                    GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, ports.CurrentValue);
                }
            }
            else if (port.PortDescriptor == PD.Path.PortDescriptor &&
                     port is RuntimeDataPort ports1)
            {
                GetPort<string, string>(DO.Path.Descriptor)?
                    .SetValueFromOwner(this, ports1.CurrentValue);
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The visibility out port takes the object's visible property if one exists; otherwise
            // its current value is sent again unchanged. The path out port is reset to an empty
            // string.
            RuntimeDataPort rpd = GetPort<bool, bool>(DO.ContentVisible.Descriptor);
            var property = RuntimeObject?.GetProperty(ApRect.PropertyVisible);
            if (rpd != null)
            {
                rpd.SetValueFromOwner(this, property != null ? property.Value : rpd.CurrentValue);
            }

            rpd = GetPort<string, string>(DO.Path.Descriptor);
            if (rpd != null)
            {
                rpd.SetValueFromOwner(this, "");
            }
        }

        /// <summary>
        /// Returns true unless an input-port read fails, including when there is no runtime object
        /// or no initiator. waitingForBlocks is non-null only when a GetValue call reports upstream
        /// blocks that must run first.
        /// </summary>
        protected override bool RunInternal(object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool retval = true;

            APImageRuntimeContentObject runtimeContentObject = RuntimeObject;
            if ((runtimeContentObject != null) && (initiator != null) && (initiatorDescriptor != null))
            {
                if (initiatorDescriptor == PD.Path.PortDescriptor)
                {
                    var port = (RuntimeDataPort<string>)GetPort(PD.Path.PortDescriptor);

                    retval = port.GetValue(port, out string value, out waitingForBlocks);
                    if (retval && waitingForBlocks == null)
                    {
                        // When the name matches no media item, an error is reported but Path is
                        // still assigned null, which clears the object's image.
                        IMediaLibraryImageItemInternal imageItem = RetrieveImageItem(value);
                        if (imageItem == null)
                        {
                            _notifier.Error(RS.Find("ErrorFindImageNamed") + value + RS.Find("ForImageObjectName") + DisplayName + RS.Find("PathPoint"));
                        }

                        runtimeContentObject.Path = imageItem;
                    }
                }
                else if (initiatorDescriptor == PD.ContentVisible.PortDescriptor)
                {
                    var port = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);
                    retval = port.GetValue(port, out bool value, out waitingForBlocks);
                    if (retval && waitingForBlocks == null)
                    {
                        runtimeContentObject.IsVisible = value;
                    }

                    // While rescheduling, the visibility out port echoes the input port's
                    // CurrentValue, even when the read above is still waiting on other blocks.
                    if (_isRescheduling)
                    {
                        GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, port.CurrentValue);
                    }
                }
                else
                {
                    // Any other descriptor is cast to DataPortDescriptor, so a descriptor of a
                    // different type throws InvalidCastException here. Out ports are matched by
                    // Identifier, not by reference.
                    var data = (DataPortDescriptor)initiatorDescriptor;
                    if (data.Identifier == DO.ContentVisible.Descriptor.Identifier)
                    {
                        if (_isRescheduling)
                        {
                            GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, runtimeContentObject.Data.IsVisible);
                        }
                    }
                    else if (data.Identifier == DO.Path.Descriptor.Identifier
                             && _isRescheduling)
                    {
                        var rdp3 = (RuntimeDataPort<string>)GetPort(DO.Path.Descriptor.Identifier);
                        // Republishes the value returned by the object's GetProperty for the path,
                        // and only while rescheduling.
                        rdp3?.SetValueFromOwner(this, runtimeContentObject.GetProperty(ApImage.PropertyPath));
                    }
                }
            }

            return retval;
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            APImageRuntimeContentObject runtimeObject = RuntimeObject;
            // On a new path connection, the name comes from GetPath, so a block property outranks
            // the port. When lookup fails, the error is reported and the object keeps its current
            // image, unlike RunInternal, which clears it.
            if (runtimeObject != null      && connection.InPort.PortDescriptor == PD.Path.PortDescriptor)
            {
                var result = GetPath();
                var imageItem = RetrieveImageItem(result);
                if (imageItem == null)
                {
                    _notifier.Error(RS.Find("ErrorFindImageNamed") + result +
                                    RS.Find("ForImageObjectName") + DisplayName + RS.Find("PathPoint"));
                    return;
                }

                runtimeObject.Path = imageItem;
            }
            else if (runtimeObject != null &&
                     connection.InPort.PortDescriptor ==
                     PD.ContentVisible.PortDescriptor)
            {
                runtimeObject.IsVisible = GetVisible();
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            APImageRuntimeContentObject runtimeObject = RuntimeObject;
            if (runtimeObject != null)
            {
                // A path property change resolves the name and assigns the result. A miss assigns
                // null without reporting an error.
                if (property.Descriptor.Identifier == PD.Path.PropertyDescriptor.Identifier)
                {
                    var rbp = property as RuntimeBlockProperty<string>;
                    if (rbp != null)
                    {
                        IMediaLibraryImageItemInternal imageItem = RetrieveImageItem(rbp.Value);
                        runtimeObject.Path = imageItem;
                        return;
                    }
                    
                    return;
                }

                if (property.Descriptor.Identifier == PD.ContentVisible
                                                       .PropertyDescriptor.Identifier)
                {
                    var rbp1 = property as RuntimeBlockProperty<bool>;
                    if (rbp1 != null)
                    {
                        runtimeObject.IsVisible = rbp1.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the change handler to the new object, then applies inputs in this order: connected
        /// path, property path, connected visibility, property visibility. Later assignments
        /// overwrite earlier ones, so property values win whenever they exist and resolve.
        /// </summary>
        protected override void OnChangingRuntimeObject(APImageRuntimeContentObject oldObject,
                                                        APImageRuntimeContentObject newObject)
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
                var port = (RuntimeDataPort<string>)GetPort(PD.Path.PortDescriptor);
                if (port != null)
                {
                    var isSet = true;
                    for (int i = 0; i < port.Connections.Count; i++)
                    {
                        var outPort = port.Connections[i].OutPort as RuntimeDataPort<string>;
                        if (outPort != null)
                        {
                            IMediaLibraryImageItemInternal imageItem = RetrieveImageItem(outPort.CurrentValue);
                            if (imageItem == null)
                            {
                                _notifier.Error(RS.Find("ErrorFindImageNamed") + outPort.CurrentValue +
                                                RS.Find("ForImageObjectName") + DisplayName + RS.Find("PathPoint"));
                                // A connection whose name does not resolve is reported and the
                                // next connection is tried. If none resolve, isSet stays true and
                                // the object's own path is published instead.
                                continue;
                            }

                            newObject.Path = imageItem;
                            isSet = false;
                            break;
                        }
                    }

                    if (isSet)
                    {
                        GetPort<string, string>(DO.Path.Descriptor)?.SetValueFromOwner(this, 
                                newObject.GetProperty(ApImage.PropertyPath));
                    }
                }

                // A resolved property path overrides the one set by the loop above. A miss is
                // reported and leaves the loop's result in place.
                RuntimeBlockProperty<string> rbp = (RuntimeBlockProperty<string>)GetProperty(PD.Path.PropertyDescriptor);
                if (rbp != null)
                {
                    IMediaLibraryImageItemInternal imageItem = RetrieveImageItem(rbp.Value);
                    if (imageItem == null)
                    {
                        _notifier.Error(RS.Find("ErrorFindImageNamed") + rbp.Value +
                                        RS.Find("ForImageObjectName") + DisplayName + RS.Find("PathPoint"));
                    }
                    else
                    {
                        var temp = (APImageRuntimeContentObject)newObject;
                        temp.Path = imageItem;
                    }
                }

                var port1 = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);
                if (port1 != null)
                {
                    var isSet = true;
                    // This loop has no break, so the last connected bool out port wins. For
                    // example, two connections carrying false and then true leave IsVisible set to
                    // true.
                    for (int i = 0; i < port1.Connections.Count; i++)
                    {
                        var outPort = port1.Connections[i].OutPort as RuntimeDataPort<bool>;
                        if (outPort != null)
                        {
                            newObject.IsVisible = outPort.CurrentValue;
                            isSet = false;
                        }
                    }

                    if (isSet)
                    {
                        GetPort<bool, bool>(DO.ContentVisible.Descriptor)?.SetValueFromOwner(this, newObject.Data.IsVisible);
                    }
                }

                RuntimeBlockProperty<bool> rbp1 = (RuntimeBlockProperty<bool>)GetProperty(PD.ContentVisible.PropertyDescriptor);
                if (rbp1 != null)
                {
                    newObject.IsVisible = rbp1.Value;
                }
            }
        }

        /// <summary>
        /// The block property takes precedence over the input port, and the result falls back to an
        /// empty string when neither exists.
        /// </summary>
        private string GetPath()
        {
            var retval = "";
            RuntimeBlockProperty<string> property = GetProperty(PD.Path.PropertyDescriptor) as RuntimeBlockProperty<string>;
            if (property != null)
            {
                retval = property.Value;
            }
            else
            {
                RuntimeDataPort<string> port = (RuntimeDataPort<string>)GetPort(PD.Path.PortDescriptor);
                if (port != null)
                {
                    retval = port.CurrentValue;
                }
            }

            return retval;
        }

        /// <summary>
        /// Uses the same precedence as GetPath but defaults to true. For example, a missing
        /// property with a port value of false returns false.
        /// </summary>
        private bool GetVisible()
        {
            var retval = true;
            RuntimeBlockProperty<bool> property = GetProperty(PD.ContentVisible.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (property != null)
            {
                retval = property.Value;
            }
            else
            {
                var port = (RuntimeDataPort<bool>)GetPort(PD.ContentVisible.PortDescriptor);
                if (port != null)
                {
                    retval = port.CurrentValue;
                }
            }

            return retval;
        }

        /// <summary>
        /// Scans the media items in order and returns the first one whose DisplayName matches
        /// case-insensitively, or null when none matches. For example, "Logo.PNG" matches an item
        /// named "logo.png".
        /// </summary>
        private IMediaLibraryImageItemInternal RetrieveImageItem(string displayName)
        {
            IMediaLibraryImageItemInternal retval = null;
            foreach (IMediaLibraryImageItemInternal item in _mediaManager.GetMediaItems())
            {
                if (string.Compare(item.DisplayName, displayName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    retval = item;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Forwards the object's visibility and path changes to the matching out ports. Events
        /// whose OwnerObject is not the current runtime object are ignored.
        /// </summary>
        private void RuntimeObject_PropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            APImageRuntimeContentObject runtimeObject = RuntimeObject;
            if (runtimeObject != null       && runtimeObject == e.Value.OwnerObject)
            {
                if (e.Value.Description == ApRect.PropertyVisible)
                {
                    var port = GetPort<bool, bool>(DO.ContentVisible.Descriptor);
                    port?.SetValueFromOwner(this, e.Value.Value);

                    return;
                }

                if (e.Value.Description == ApImage.PropertyPath)
                {
                    var port = GetPort<string, string>(DO.Path.Descriptor);
                    port?.SetValueFromOwner(this, e.Value.Value);
                }
            }

        }



        /// <summary>
        /// This is the only collection RetrieveImageItem searches, so every path lookup depends on
        /// the items it returns.
        /// </summary>
        private readonly MediaManager _mediaManager;
    }
}
