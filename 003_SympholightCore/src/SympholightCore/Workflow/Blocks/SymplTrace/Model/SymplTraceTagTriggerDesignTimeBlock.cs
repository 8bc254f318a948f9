/*
 * Design-time tag trigger block that offers two pick lists. The discoverer list is built from the
 * controller devices in the device model, and the tag address list is built from tags seen in
 * detection messages. Device, device-list and attribute events rebuild the discoverer list, and
 * each newly seen tag refreshes the tag list through the synchronization target. The constructor's
 * subscriptions are removed in OnDestroy. The detected-tag set is shared between the detection
 * handler and the refresh, so both take its lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Protocols.MDns.Topology;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.SymplTrace.Model
{
    /// <summary>
    /// Design-time block that triggers on detected tracking tags
    /// </summary>
    internal sealed class SymplTraceTagTriggerDesignTimeBlock : DesignTimeBlock
    {
        private readonly DeviceModelProvider deviceModelProvider;
        private readonly SymplTraceInterfaceRepository interfaceRepository;
        /// <summary>
        /// Runs the tag-list refresh through ExecuteSynchronized when a new tag arrives.
        /// </summary>
        private readonly ISynchronizationTarget synchronizationTarget;
        private readonly IDesignTimeBlockProperty<string> tagAddressProperty;
        private readonly IDesignTimeBlockProperty<string> discovererProperty;
        /// <summary>
        /// Every distinct non-empty tag seen so far. Nothing here removes a tag, so the list only
        /// grows. Access to the set is guarded by locking the set itself.
        /// </summary>
        private readonly HashSet<string> detectedTags = new HashSet<string>();

        public SymplTraceTagTriggerDesignTimeBlock(
            IDesignTimeWorkflowModel model,
            double x,
            double y,
            Guid registrationIdentifier,
            Guid cloningToken,
            WorkflowScheduleModes scheduleMode,
            Guid id,
            DeviceModelProvider deviceModelProvider,
            SymplTraceInterfaceRepository interfaceRepository,
            ISynchronizationTarget synchronizationTarget)
            : base(model, SymplTraceTagTriggerBlock.Type, x, y, registrationIdentifier, cloningToken, scheduleMode, id)
        {
            this.deviceModelProvider = deviceModelProvider;
            this.interfaceRepository = interfaceRepository;
            this.synchronizationTarget = synchronizationTarget;

            tagAddressProperty = GetProperty<string, string>(SymplTraceTagTriggerBlock.TagAddressProperty);
            discovererProperty = GetProperty<string, string>(SymplTraceTagTriggerBlock.DiscovererProperty);
            // The tag address accepts typed text as well as a pick from the list, while the
            // discoverer can only be picked.
            tagAddressProperty.CanEditText = true;
            discovererProperty.CanEditText = false;
            ((DesignTimeBlockProperty<string>)tagAddressProperty).SetAvailableValues(new List<string>());

            UpdateDiscoverers();

            // The provider and repository hold references to these handlers until OnDestroy
            // removes them. Without that step, a destroyed block would keep receiving events.
            deviceModelProvider.DevicesChanged += OnDevicesChanged;
            deviceModelProvider.DeviceChanged += OnDeviceChanged;
            deviceModelProvider.AttributeChanged += OnAttributeChanged;
            interfaceRepository.TrackingTagDetectionTransmitted += OnTrackingTagDetectionTransmitted;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            deviceModelProvider.DevicesChanged -= OnDevicesChanged;
            deviceModelProvider.DeviceChanged -= OnDeviceChanged;
            deviceModelProvider.AttributeChanged -= OnAttributeChanged;
            interfaceRepository.TrackingTagDetectionTransmitted -= OnTrackingTagDetectionTransmitted;
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // The block's label follows the tag address.
            if (property == tagAddressProperty)
                TargetDisplayName = tagAddressProperty.Value;
        }

        private void OnDevicesChanged(object sender, ListChangedEventArgs<ISystemDevice> e)
        {
            // The list is rebuilt only when a controller device was added or removed. The &&
            // checks bind before the ||, so each side tests its own list for null first.
            if (e.OldItems != null && e.OldItems.Any(device => device.Type == SymplTraceDeviceTypes.SymplTraceController)
                || e.NewItems != null && e.NewItems.Any(device => device.Type == SymplTraceDeviceTypes.SymplTraceController))
            {
                UpdateDiscoverers();
            }
        }

        private void OnDeviceChanged(object sender, DeviceChangedEventArgs e)
        {
            ISystemDevice device = deviceModelProvider.Model.GetDevice(e.Id);
            // The device may already be gone from the model, in which case there is nothing to
            // update.
            if (device == null)
                return;

            if (device.Type == SymplTraceDeviceTypes.SymplTraceController)
                UpdateDiscoverers();

            // The mDNS identifier is null when the device has no such interface.
            string identifier = ((AttributedElement)device.FindSoleInterface(MDnsDiscoverableBusInterface.Type))
                ?.GetAttributeValue<string>(MDnsDiscoverableBusInterface.AttributeIdentifier);
            // This keeps a chosen discoverer in step with a rename, for any device type whose
            // identifier matches. A value of "Old name (X)" becomes "New name (X)" once that
            // device is renamed to "New name".
            if (!string.IsNullOrEmpty(identifier) && discovererProperty.Value != null
                && discovererProperty.Value.EndsWith(" (" + identifier + ")", StringComparison.Ordinal))
                discovererProperty.Value = ((IAttributedElement)device).Name + " (" + identifier + ")";
        }

        private void OnAttributeChanged(object sender, AttributeChangedEventArgs e)
        {
            // A changed mDNS identifier changes the text of the discoverer entries, so the list is
            // rebuilt.
            if (e.Attribute.Descriptor == MDnsDiscoverableBusInterface.AttributeIdentifier)
                UpdateDiscoverers();
        }

        private void OnTrackingTagDetectionTransmitted(object sender, ValueEventArgs<JObject> e)
        {
            // A missing key gives null, which fails the comparison, so only messages of type
            // "tagDetection" go further.
            string messageType = e.Value["type"]?.Value<string>();
            if (messageType != "tagDetection")
                return;

            string tag = e.Value["tag"]?.Value<string>();
            bool added;
            // HashSet.Add returns false for a tag already seen, so a repeated tag, and an empty or
            // missing tag, trigger no refresh.
            lock (detectedTags)
                added = !string.IsNullOrEmpty(tag) && detectedTags.Add(tag);
            if (added)
                synchronizationTarget.ExecuteSynchronized(new Action(UpdateTagAddresses));
        }

        /// <summary>
        /// Each controller device becomes an entry of the form "Name (identifier)". A device
        /// without the mDNS interface yields "Name ()", because concatenating null adds nothing.
        /// </summary>
        private void UpdateDiscoverers()
        {
            ((DesignTimeBlockProperty<string>)discovererProperty).SetAvailableValues(
                deviceModelProvider.Model.Devices
                    .Where(device => device.Type == SymplTraceDeviceTypes.SymplTraceController)
                    .Select(device => ((IAttributedElement)device).Name + " ("
                        + ((AttributedElement)device.FindSoleInterface(MDnsDiscoverableBusInterface.Type))
                            ?.GetAttributeValue<string>(MDnsDiscoverableBusInterface.AttributeIdentifier)
                        + ")")
                    .ToList());
        }

        private void UpdateTagAddresses()
        {
            List<string> tags;
            // The tags are copied under the lock, and the property is updated from the copy after
            // the lock is released.
            lock (detectedTags)
                tags = detectedTags.ToList();
            ((DesignTimeBlockProperty<string>)tagAddressProperty).SetAvailableValues(tags);
        }
    }
}
