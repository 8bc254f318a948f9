/*
 * Binds a workflow block to an image element so that an image name and a visibility flag flow
 * between the workflow and the element in both directions. Values arrive as block properties, as
 * incoming port connections or as port values read during a run. An image name is matched against
 * the media manager's items by display name, and the item or the visibility flag is then pushed
 * into the control. In the other direction, the element's PropertyChanged handler and reschedule
 * runs copy the element's visible state and path out on two owner-set output ports.
 * OnContentUpdated moves that handler to a new element and replays the current values onto it, and
 * names with no matching image are reported through the notifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.MediaLibrary;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad.Controls.Data;

namespace SympholightCore.Workflows.Blocks.ImageAP
{
    internal sealed class ImageAPBlock : ContentRuntimeBlock<ImageControl>
    {
        /// <summary>
        /// Set once in the constructor and used only by GetImageByName to search the media items.
        /// </summary>
        private readonly MediaManager mMediaManager;

        public ImageAPBlock(RuntimeWorkflowModel model, INotifyInitialized initialized, RuntimeContent content, Guid instanceGuid, Object obj, String objName, WorkflowScheduleModes scheduleModel, Guid sessionKey, MediaManager mediaManager)
            : base(
                model, initialized, BlockDescriptors.ImageAP, content, instanceGuid, obj, scheduleModel, sessionKey, objName
            )
        {
            mMediaManager = mediaManager;

            // The visibility output port starts out true before any property or element value is
            // known; OnInitialized later overwrites it from the element.
            RuntimeDataPort<Boolean> visPort = GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);

            if(visPort != null)
                visPort.SetValueFromOwner(this, (Boolean)true);

            if (Content != null)
            {
                // This subscription lets edits made on the element reach the output ports;
                // OnDestroy and OnContentUpdated remove it again.
                Content.PropertyChanged += OnPropertyChanged;
            }
        }
        protected override void OnDestroy()
        {
            // Content may already be gone at destroy time, so the unsubscribe is guarded.
            if (Content != null)
            {
                Content.PropertyChanged -= OnPropertyChanged;
            }
            base.OnDestroy();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // When the visibility property is created, its value is copied to the visibility
            // output port so that the output matches the configured value from the start.
            if (property.Descriptor.Identifier == BlockDescriptors.ImageAPIsVisible.PropertyDescriptor.Identifier)
            {
                RuntimeBlockProperty<Boolean> prop = (RuntimeBlockProperty<Boolean>)property;

                RuntimeDataPort visPort = GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                if (visPort != null)
                {
                    visPort.SetValueFromOwner(this, prop.Value);
                }
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            // A newly created visibility input passes its current value to the visibility output,
            // and a newly created image input passes its current value to the path output.
            if (port.PortDescriptor == BlockDescriptors.ImageAPIsVisible.PortDescriptor)
            {
                RuntimeDataPort visPort = port as RuntimeDataPort;

                if (visPort != null)
                {
                    RuntimeDataPort isVisPort = this.GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                    if (isVisPort != null)
                    {
                        isVisPort.SetValueFromOwner(this, visPort.CurrentValue);
                    }
                }
            }
            else if (port.PortDescriptor == BlockDescriptors.ImageAPImage.PortDescriptor)
            {
                RuntimeDataPort ipPort = port as RuntimeDataPort;

                if (ipPort != null)
                {
                    RuntimeDataPort mlPort = this.GetPort<String, String>(BlockDescriptors.ImageAPMLImagePathPort);
                    if (mlPort != null)
                        mlPort.SetValueFromOwner(this, ipPort.CurrentValue);
                }
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            RuntimeDataPort portV = this.GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);

            ImageControl rContentControl = Content;

            // If the element exposes a visible property, its value seeds the output; otherwise the
            // port is set again to its own current value.
            RuntimeProperty opa = (rContentControl != null) ? rContentControl.GetProperty(ApRect.PropertyVisible) : null;
            if (portV != null)
                portV.SetValueFromOwner(this, (opa != null) ? opa.Value : portV.CurrentValue);

            // The path output starts empty and is filled later by element events, reschedules or
            // OnContentUpdated.
            portV = this.GetPort<String, String>(BlockDescriptors.ImageAPMLImagePathPort);
            if (portV != null)
                portV.SetValueFromOwner(this, "");
        }

        /// <summary>
        /// Acts only when content, initiator and descriptor are all non-null; otherwise it returns
        /// true and waits on no blocks.
        /// </summary>
        protected override Boolean RunInternal(Object initiator, Object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref Boolean blockRequestedReschedule)
        {
            waitingForBlocks = null;

            Boolean success = true;

            ImageControl rContentControl = Content;

            if (rContentControl != null && initiator != null && initiatorDescriptor != null)
            {
                if (initiatorDescriptor == BlockDescriptors.ImageAPImage.PortDescriptor)
                {
                    RuntimeDataPort<String> imagePort = (RuntimeDataPort<String>)GetPort(BlockDescriptors.ImageAPImage.PortDescriptor);

                    String value;
                    // GetValue may report upstream blocks that still have to run, and that list
                    // goes back to the engine through the out parameter; the control is updated
                    // only when the read succeeded and nothing is waiting.
                    success = imagePort.GetValue(imagePort, out value, out waitingForBlocks);
                    if (success && waitingForBlocks == null)
                    {
                        // A name with no match is reported, and UpdatedImageSource is then called
                        // with the null item.
                        IMediaLibraryImageItemInternal item = GetImageByName( value );
                        if (item == null)
                        {
                            _notifier.Error("Image '"+value+"' is not in the media librrary on Image_AP block '" + this.DisplayName+"'");
                        }
#pragma warning disable 612
                        rContentControl.UpdatedImageSource(item);
#pragma warning restore 612
                    }
                }
                else if (initiatorDescriptor == BlockDescriptors.ImageAPIsVisible.PortDescriptor)
                {
                    RuntimeDataPort<Boolean> portVis = (RuntimeDataPort<Boolean>)GetPort(BlockDescriptors.ImageAPIsVisible.PortDescriptor);

                    Boolean value;
                    success = portVis.GetValue(portVis, out value, out waitingForBlocks);
                    if (success && waitingForBlocks == null)
                    {
                        rContentControl.UpdatedVisible(value);
                    }

                    // On a reschedule, the input's current value is also copied to the visibility
                    // output.
                    if (_isRescheduling)
                    {
                        RuntimeDataPort visPort = GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                        if (visPort != null)
                            visPort.SetValueFromOwner(this, portVis.CurrentValue);
                    }
                }
                else
                {
                    // Any other initiator is cast to a data port descriptor and matched by
                    // identifier against the two output ports. These are refreshed only during a
                    // reschedule, from the element's IsVisible data or from its path property.
                    DataPortDescriptor desc = (DataPortDescriptor)initiatorDescriptor;
                    if( desc.Identifier == BlockDescriptors.ImageAPIsVisiblePort.Identifier )
                    {
                        if (_isRescheduling)
                        {
                            RuntimeDataPort visPort = GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                            if (visPort != null)
                                visPort.SetValueFromOwner(this, ((ApRectData)rContentControl.Data).IsVisible);
                        }
                    }
                    else if (desc.Identifier == BlockDescriptors.ImageAPMLImagePathPort.Identifier )
                    {
                        if (_isRescheduling)
                        {
                            RuntimeDataPort mlPort = (RuntimeDataPort<String>)GetPort(BlockDescriptors.ImageAPMLImagePathPort.Identifier);
                            if (mlPort != null)
                                mlPort.SetValueFromOwner(this, rContentControl.GetPropertyValue(ApImage.PropertyPath));
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Connecting the image input pushes the image named by GetCurrentPortImageName into the
        /// element, and it returns after reporting an error if no item matches. Connecting the
        /// visibility input pushes the result of GetIsVisible.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            ImageControl rContentControl = Content;
            if (rContentControl != null)
            {
                if (connection.InPort.PortDescriptor == BlockDescriptors.ImageAPImage.PortDescriptor)
                {
                    String imageName = GetCurrentPortImageName();
                    IMediaLibraryImageItemInternal theItem = GetImageByName(imageName);
                    if( theItem == null )
                    {
                        _notifier.Error("Image '" + imageName + "' is not in the media librrary on Image_AP block '" + this.DisplayName + "'");
                        return;
                    }

                    rContentControl.UpdatedImageSource(theItem);
                }
                else if( connection.InPort.PortDescriptor == BlockDescriptors.ImageAPIsVisible.PortDescriptor )
                {
                    rContentControl.UpdatedVisible(GetIsVisible());
                }
            }
        }

        /// <summary>
        /// Edits to block properties go straight to the element; here an unmatched image name is
        /// not reported and the null item is passed on.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            ImageControl rContentControl = Content;
            if( rContentControl != null )
            {
                if (property.Descriptor.Identifier == BlockDescriptors.ImageAPImage.PropertyDescriptor.Identifier)
                {
                    RuntimeBlockProperty<String> iap = property as RuntimeBlockProperty<String>;
                    if( iap != null )
                    {
                        IMediaLibraryImageItemInternal item = GetImageByName( iap.Value );
#pragma warning disable 612
                        rContentControl.UpdatedImageSource(item);
#pragma warning restore 612
                    }
                }
                else if (property.Descriptor.Identifier == BlockDescriptors.ImageAPIsVisible.PropertyDescriptor.Identifier)
                {
                    RuntimeBlockProperty<Boolean> iav = property as RuntimeBlockProperty<Boolean>;
                    if( iav != null )
                    {
                        rContentControl.UpdatedVisible(iav.Value);
                    }
                }
            }
        }

        protected override void OnContentUpdated(ImageControl oldOwner, ImageControl value)
        {
            base.OnContentUpdated(oldOwner, value);

            // The handler follows the element: it leaves the old one and is on the new one once.
            if (oldOwner != null)
            {
                oldOwner.PropertyChanged -= OnPropertyChanged;
            }

            if (value != null)
            {
                value.PropertyChanged -= OnPropertyChanged;
                value.PropertyChanged += OnPropertyChanged;

                //update ap_image.image from image port
                RuntimeDataPort portIAP = (RuntimeDataPort<String>)GetPort(BlockDescriptors.ImageAPImage.PortDescriptor);
                if (portIAP != null)
                {
                    Boolean found = false;
                    // The first string source whose value names a library item sets the image and
                    // ends the scan; each unmatched name is reported and the scan goes on.
                    for (Int32 index = 0; index < portIAP.Connections.Count; ++index)
                    {
                        WorkflowConnection<RuntimePort> connection = portIAP.Connections[index];

                        RuntimeDataPort<String> imagePort = connection.OutPort as RuntimeDataPort<String>;
                        if (imagePort != null)
                        {
                            IMediaLibraryImageItemInternal item = GetImageByName(imagePort.CurrentValue);
                            if (item == null)
                            {
                                _notifier.Error("Image '" + imagePort.CurrentValue + "' is not in the media librrary on Image_AP block '" + this.DisplayName + "'");
                            }
                            else
                            {
#pragma warning disable 612
                                value.UpdatedImageSource(item);
#pragma warning restore 612
                                found = true;
                                break;
                            }
                        }
                    }

                    // When no connection supplies a known image, the path output takes the
                    // element's own path property instead.
                    if (!found)
                    {
                        RuntimeDataPort<String> mlPort = this.GetPort<String, String>(BlockDescriptors.ImageAPMLImagePathPort);
                        if (mlPort != null)
                            mlPort.SetValueFromOwner(this, value.GetPropertyValue(ApImage.PropertyPath));
                    }
                }

                // The image property is applied after the connections, so when it resolves it
                // replaces an image that a connection has set.
                RuntimeBlockProperty<String> iap = (RuntimeBlockProperty<String>)GetProperty(BlockDescriptors.ImageAPImage.PropertyDescriptor);
                if (iap != null)
                {
                    IMediaLibraryImageItemInternal mItem = GetImageByName(iap.Value);
                    if (mItem == null)
                    {
                        _notifier.Error("Image '" + iap.Value + "' is not in the media librrary on Image_AP block '" + this.DisplayName + "'");
                    }
                    else
                    {
#pragma warning disable 612
                        value.UpdatedImageSource(mItem);
#pragma warning restore 612
                    }
                }

                //update ap_image.isVisble from visible port
                RuntimeDataPort portIV = (RuntimeDataPort<Boolean>)GetPort(BlockDescriptors.ImageAPIsVisible.PortDescriptor);
                if (portIV != null)
                {
                    Boolean found = false;
                    // Every Boolean source is applied in order without stopping, so with several
                    // sources the last one's value stays on the element.
                    for (Int32 index = 0; index < portIV.Connections.Count; ++index)
                    {
                        WorkflowConnection<RuntimePort> connection = portIV.Connections[index];

                        RuntimeDataPort<Boolean> visPort = connection.OutPort as RuntimeDataPort<Boolean>;
                        if (visPort != null)
                        {
                            value.UpdatedVisible(visPort.CurrentValue);
                            found = true;
                        }
                    }

                    // When no Boolean source is connected, the visibility output takes the
                    // IsVisible flag from the element's data.
                    if (!found)
                    {
                        RuntimeDataPort visPort = this.GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                        if (visPort != null)
                            visPort.SetValueFromOwner(this, ((ApRectData)value.Data).IsVisible);
                    }
                }

                //update ap_image.isVible from property
                RuntimeBlockProperty<Boolean> iav = (RuntimeBlockProperty<Boolean>)GetProperty(BlockDescriptors.ImageAPIsVisible.PropertyDescriptor);
                // Applied last, the visibility property overrides any value set from connections.
                if (iav != null)
                {
                    value.UpdatedVisible(iav.Value);
                }
            }
        }

        private String GetCurrentPortImageName()
        {
            // The property takes precedence over the port; when neither exists, the result is an
            // empty name.
            String mediaSource = "";
            RuntimeBlockProperty<String> prop = GetProperty( BlockDescriptors.ImageAPImage.PropertyDescriptor ) as RuntimeBlockProperty<String>;
            if (prop != null)
            {
                mediaSource = prop.Value;
            }
            else
            {
                RuntimeDataPort<String> port = (RuntimeDataPort<String>)GetPort(BlockDescriptors.ImageAPImage.PortDescriptor);
                if (port != null)
                {
                    mediaSource = port.CurrentValue;
                }
            }
            return mediaSource;
        }

        private Boolean GetIsVisible()
        {
            // The property takes precedence over the port; when neither exists, visibility
            // defaults to true.
            Boolean isVisible = true;
            RuntimeBlockProperty<Boolean> prop = GetProperty(BlockDescriptors.ImageAPIsVisible.PropertyDescriptor) as RuntimeBlockProperty<Boolean>;
            if (prop != null)
            {
                isVisible = prop.Value;
            }
            else
            {
                RuntimeDataPort<Boolean> port = (RuntimeDataPort<Boolean>)GetPort(BlockDescriptors.ImageAPIsVisible.PortDescriptor);
                if (port != null)
                {
                    isVisible = port.CurrentValue;
                }
            }
            return isVisible;
        }

        /// <summary>
        /// Scans every media item in turn and returns the first whose DisplayName equals the name,
        /// ignoring case, or null if none does; for example, "Logo.PNG" matches an item shown as
        /// "logo.png".
        /// </summary>
        private IMediaLibraryImageItemInternal GetImageByName(String desiredName)
        {
            IMediaLibraryImageItemInternal mediaItem = null;

            foreach (IMediaLibraryImageItemInternal currentItem in mMediaManager.GetMediaItems())
            {
                if (String.Compare(currentItem.DisplayName, desiredName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    mediaItem = currentItem;
                    break;
                }
            }

            return mediaItem;
        }

        /// <summary>
        /// Only events whose owner is the current element are handled. A change to its visible
        /// property goes to the visibility output and a change to its path goes to the path output,
        /// which keeps both outputs in step with the element.
        /// </summary>
        private void OnPropertyChanged(Object sender, ValueEventArgs<RuntimeProperty> e)
        {
            ImageControl rContentControl = Content;
            if (rContentControl != null)
            {
                if (rContentControl == e.Value.OwnerObject)
                {
                    if (e.Value.Description == ApRect.PropertyVisible)
                    {
                        RuntimeDataPort visPort = GetPort<Boolean, Boolean>(BlockDescriptors.ImageAPIsVisiblePort);
                        if (visPort != null)
                        {
                            RuntimeProperty property = e.Value;
                            visPort.SetValueFromOwner(this, property.Value);
                        }
                    }
                    else if (e.Value.Description == ApImage.PropertyPath)
                    {
                        RuntimeDataPort mlPort = this.GetPort<String, String>(BlockDescriptors.ImageAPMLImagePathPort);
                        if (mlPort != null)
                        {
                            RuntimeProperty property = e.Value;
                            mlPort.SetValueFromOwner(this, property.Value);
                        }
                    }
                }
            }
        }
    }
}
