/*
 * Provides the designer-side block that picks a SymplTrace controller and a tracking tag address
 * for a tag trigger. The factory hands its instance host, interface repository and synchronization
 * target to each block it creates. The block offers two choice lists. The discoverer choices are
 * rebuilt as "name: identifier" from the SymplTrace controller devices in the host model whenever
 * devices or discovery identifiers change. The tag address choices are collected from live "tags"
 * detection messages; new addresses are recorded under a lock and the list is refreshed through
 * ExecuteSynchronized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.Protocols.MDns.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

#nullable enable

namespace SympholightCore.Workflow.Blocks.SymplTrace
{
    /// <summary>
    /// En fabrikk for SymplTrace-etikett triggerblokker
    /// </summary>
    internal sealed class SymplTraceTagTriggerBlockFactory : DesignTimeBlockFactory
    {
        private static readonly HierarchyElement PaletteHierarchyElement = new(
            SymplTraceBlocks.RootCategory,
            SymplTraceTagTriggerBlock.Type.DisplayName,
            100,
            30,
            string.Empty,
            SymplTraceTagTriggerBlock.IconName,
            true,
            true,
            false
        );

        private readonly IRuntimeWorkflowInstanceHost _instanceHost;
        private readonly ISymplTraceInterfaceRepository _symplTraceInterfaceRepository;
        private readonly ISynchronizationTarget _synchronizationTarget;


        /// <summary>
        /// Opprett en fabrikk for SymplTrace-etikett triggerblokker
        /// </summary>
        public SymplTraceTagTriggerBlockFactory(
            IRuntimeWorkflowInstanceHost instanceHost,
            ISymplTraceInterfaceRepository symplTraceInterfaceRepository,
            ISynchronizationTarget synchronizationTarget
        )
            : base(SymplTraceTagTriggerBlock.Type, PaletteHierarchyElement)
        {
            _instanceHost = instanceHost;
            _symplTraceInterfaceRepository = symplTraceInterfaceRepository;
            _synchronizationTarget = synchronizationTarget;
        }


        /// <summary>
        /// Sjekk om denne fabrikken lager blokker som instansierer en konfigurasjonsinstans
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => false;


        /// <summary>
        /// Opprett en designtidsrepresentasjon av denne blokken
        /// </summary>
        internal override IDesignTimeBlock CreateBlockCore(
            IDesignTimeWorkflowModel parentModel,
            string? variantName,
            double x,
            double y,
            Guid viewId,
            Guid modelId,
            WorkflowScheduleModes scheduleMode,
            Guid instanceIdentifier
        )
        {
            return new SymplTraceTagTriggerDesignTimeBlock(
                parentModel,
                x,
                y,
                viewId,
                modelId,
                scheduleMode,
                instanceIdentifier,
                _instanceHost,
                _symplTraceInterfaceRepository,
                _synchronizationTarget
            );
        }
    }

    /// <summary>
    /// En designtidsrepresentasjon av en SymplTrace-etikett triggerblokk
    /// </summary>
    internal sealed class SymplTraceTagTriggerDesignTimeBlock : DesignTimeBlock
    {
        private readonly IRuntimeWorkflowInstanceHost _instanceHost;
        private readonly ISymplTraceInterfaceRepository _symplTraceInterfaceRepository;
        private readonly ISynchronizationTarget _synchronizationTarget;
        private readonly IDesignTimeBlockProperty<string?> _tagAddressProperty;
        private readonly IDesignTimeBlockProperty<string?> _discovererProperty;
        /// <summary>
        /// Tag addresses seen in detection messages, used as the tag address choices. It is locked
        /// because both the detection handler and the synchronized refresh touch it, and nothing in
        /// this class removes entries.
        /// </summary>
        private readonly HashSet<string> _tagAddresses = new();


        /// <summary>
        /// Opprett en ny instans av <see cref="SymplTraceTagTriggerDesignTimeBlock"/>-klassen.
        /// </summary>
        public SymplTraceTagTriggerDesignTimeBlock(
            IDesignTimeWorkflowModel parentModel,
            double xCoordinate,
            double yCoordinate,
            Guid viewId,
            Guid modelId,
            WorkflowScheduleModes scheduleMode,
            Guid instanceIdentifier,
            IRuntimeWorkflowInstanceHost instanceHost,
            ISymplTraceInterfaceRepository symplTraceInterfaceRepository,
            ISynchronizationTarget synchronizationTarget
        )
            : base(
                parentModel,
                SymplTraceTagTriggerBlock.Type,
                xCoordinate,
                yCoordinate,
                viewId,
                modelId,
                scheduleMode,
                instanceIdentifier,
                80
            )
        {
            _instanceHost = instanceHost;
            _symplTraceInterfaceRepository = symplTraceInterfaceRepository;
            _synchronizationTarget = synchronizationTarget;

            _tagAddressProperty = GetProperty(SymplTraceTagTriggerBlock.TagAddressProperty);
            _discovererProperty = GetProperty(SymplTraceTagTriggerBlock.DiscovererProperty);

            // The tag address accepts typed text as well as detected values; the discoverer is
            // limited to its known values.
            _tagAddressProperty.CanEditText = true;
            _discovererProperty.CanEditText = false;

            ((DesignTimeBlockProperty<string>)_tagAddressProperty).UpdateKnownValues(new List<string>());

            // Fills the discoverer list before subscribing, so it is populated even if no device
            // event ever arrives.
            OnDataChanged();

            // Synchronize Model with external model changes and events
            _instanceHost.DevicesChanged += OnDataChanged;
            _instanceHost.AttributeChanged += OnAttributeChanged;
            _instanceHost.AttributeValueChanged += OnAttributeValueChanged;
            _symplTraceInterfaceRepository.TrackingTagDetectionTransmitted += OnTrackingTagDetectionTransmitted;
        }


        /// <inheritdoc />
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes from every source the constructor subscribed to, so the host and
            // repository stop calling into a destroyed block.
            _instanceHost.DevicesChanged -= OnDataChanged;
            _instanceHost.AttributeChanged -= OnAttributeChanged;
            _instanceHost.AttributeValueChanged -= OnAttributeValueChanged;
            _symplTraceInterfaceRepository.TrackingTagDetectionTransmitted -= OnTrackingTagDetectionTransmitted;
        }


        /// <inheritdoc />
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property == _tagAddressProperty)
            {
                // The chosen tag address is used as the name shown for the block's target.
                TargetDisplayName = _tagAddressProperty.Value;
            }
        }


        /// <summary>
        /// Rebuilds the discoverer list only when a SymplTrace controller was added or removed; the
        /// == true comparisons turn a null item list into false.
        /// </summary>
        private void OnDataChanged(object? _, ListChangedEventArgs<ISystemDevice> args)
        {
            if (
                args.OldItems?.Any(i => i.Type == SymplTraceDeviceTypes.SymplTraceController) == true
                || args.NewItems?.Any(i => i.Type == SymplTraceDeviceTypes.SymplTraceController) == true
            )
            {
                OnDataChanged();
            }
        }


        private void OnAttributeChanged(object? _, AttributeChangedEventArgs args)
        {
            // Looks up the changed device; an id with no matching device does nothing.
            var device = _instanceHost.Model.GetDevice(args.Id);

            if (device is not null)
            {
                if (device.Type == SymplTraceDeviceTypes.SymplTraceController)
                {
                    // A controller rebuilds the list, while the rename check below applies to any
                    // device with a discovery identifier.
                    OnDataChanged();
                }

                var value = device
                    .FindSoleInterface(MDnsDiscoverableBusInterface.Type)
                    ?.GetAttributeValue<string>(MDnsDiscoverableBusInterface.AttributeIdentifier);

                // When the current selection ends with this device's discovery identifier, the text
                // is rewritten as "name: identifier" so a renamed device stays selected under its
                // new name.
                if (!string.IsNullOrEmpty(value) && _discovererProperty.Value is not null && _discovererProperty.Value.EndsWith(": " + value, StringComparison.Ordinal))
                {
                    _discovererProperty.Value = $"{device.Name}: {value}";
                }
            }
        }


        private void OnAttributeValueChanged(object? _, AttributeValueChangedEventArgs args)
        {
            // A changed discovery identifier on any device rebuilds the discoverer list, since
            // each entry embeds the identifier.
            if (args.Attribute.Descriptor == MDnsDiscoverableBusInterface.AttributeIdentifier)
            {
                OnDataChanged();
            }
        }


        /// <summary>
        /// Handles detections from all controllers in the repository. Only messages whose "type" is
        /// exactly "tags" count, and "data" is read as the address. Null, empty and already known
        /// addresses are skipped, so a refresh is scheduled only for a new address.
        /// </summary>
        private void OnTrackingTagDetectionTransmitted(object? _, Torverex.Contracts.Internal.Common.ValueEventArgs<JObject> args)
        {
            var type = args.Value["type"]?.Value<string>();

            if (type is not null && type.Equals("tags"))
            {
                var address = args.Value["data"]?.Value<string>();

                bool added;

                lock (_tagAddresses)
                {
                    added = !string.IsNullOrEmpty(address) && _tagAddresses.Add(address);
                }

                if (added)
                {
                    // The property update runs through the synchronization target, after the lock
                    // has been released.
                    _synchronizationTarget.ExecuteSynchronized(UpdateTagAddressValues);
                }
            }
        }


        /// <summary>
        /// Replaces the discoverer choices with one entry per SymplTrace controller in the model,
        /// e.g. a device named Hall with identifier x1 yields "Hall: x1", and one without the
        /// identifier yields "Hall: ".
        /// </summary>
        private void OnDataChanged()
        {
            ((DesignTimeBlockProperty<string>)_discovererProperty).UpdateKnownValues(
                _instanceHost
                    .Model.Devices.Where(e => e.Type == SymplTraceDeviceTypes.SymplTraceController)
                    .Select(e =>
                        $"{e.Name}: {e.FindSoleInterface(MDnsDiscoverableBusInterface.Type)?.GetAttributeValue<string>(MDnsDiscoverableBusInterface.AttributeIdentifier)}"
                    )
                    .ToList());
        }

        /// <summary>
        /// Copies the set under the lock and updates the property from the copy, so the lock is not
        /// held during the update; the copy has no defined order.
        /// </summary>
        private void UpdateTagAddressValues()
        {
            List<string> addresses;

            lock (_tagAddresses)
            {
                addresses = _tagAddresses.ToList();
            }

            ((DesignTimeBlockProperty<string>)_tagAddressProperty).UpdateKnownValues(addresses);
        }
    }
}
