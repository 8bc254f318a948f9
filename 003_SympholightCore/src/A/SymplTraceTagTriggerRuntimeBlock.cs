/*
 * Runtime block that raises tag-detected when a tracking tag with the set address is reported, and
 * tag-lost when none has been reported for longer than the discovery timeout. Detections come
 * through the shared interface repository's tracking-tag event. The handler filters by message
 * type, by address and, when one is set, by discoverer, then records the time. The timer compares
 * that time with the timeout, and a run of the block itself does nothing.
 */
using Torverex.Contracts;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Base.Utils;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace A
{
    internal sealed class SymplTraceTagTriggerRuntimeBlock : RuntimeBlock
    {
        private readonly SymplTraceInterfaceRepository interfaceRepository;
        private readonly RuntimeEventOutPort tagDetectedPort;
        private readonly RuntimeEventOutPort tagLostPort;
        private string tagAddress;
        private string discoverer;
        private long discoveryTimeoutMicros;
        private volatile bool tagPresent;
        private long lastDetectionMicros;

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The handler is taken off the shared repository so a destroyed block gets no more
            // detections.
            interfaceRepository.TrackingTagDetectionTransmitted -= new EventHandler<ValueEventArgs<JObject>>(this.OnTrackingTagDetectionTransmitted);
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == SymplTraceTagTriggerBlock.TagAddressProperty)
                tagAddress = ((JLE)property).Value;
            else if (property.Descriptor == SymplTraceTagTriggerBlock.DiscovererProperty)
                discoverer = ((JLE)property).Value;
            else
            {
                if (property.Descriptor != SymplTraceTagTriggerBlock.DiscoveryTimeoutProperty)
                    return;
                // Seconds become microseconds to match the counter; for example, 3 gives
                // 3,000,000.
                discoveryTimeoutMicros = ((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value * 1000000L;
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);
            // Tag-lost fires only after a gap strictly longer than the timeout, and only once
            // until the tag is detected again.
            if (!tagPresent || HighResolutionCounter.MicrosValue - lastDetectionMicros <= discoveryTimeoutMicros)
            {
                return;
            }
            tagPresent = false;
            tagLostPort.Trigger();
        }

        private void OnTrackingTagDetectionTransmitted(object sender, ValueEventArgs<JObject> args)
        {
            try
            {
                JToken typeToken = args.Value[EHC.H(12157)];
                string messageType = typeToken == null ? null : typeToken.Value<string>();
                if (!(messageType == EHC.H(28186)))
                {
                    return;
                }
                JToken addressToken = args.Value[EHC.H(28193)];
                string address = addressToken == null ? null : addressToken.Value<string>();
                // A null tag address matches a message with no address field, since both values
                // are then null.
                if (!(address == tagAddress))
                    return;
                // The sender is cast to a controller; a sender of another type throws, and the
                // catch ignores the message.
                ISymplTraceController symplTraceController = (ISymplTraceController)sender;
                // An empty discoverer accepts any controller; otherwise the name built from the
                // device name and the interface identifier must match exactly.
                if (!string.IsNullOrEmpty(discoverer) && discoverer != ((IAttributedElement)((IFunctionalInterface)symplTraceController).Device).Name + EHC.H(28181) + ((IFunctionalInterface)symplTraceController).LiveInterface.GetIdentifierString() + EHC.H(24929))
                    return;
                lastDetectionMicros = HighResolutionCounter.MicrosValue;
                // Each matching detection refreshes the time, but tag-detected fires only on the
                // change from absent to present.
                if (tagPresent)
                    return;
                tagPresent = true;
                tagDetectedPort.Trigger();
            }
            catch (Exception)
            {
            }
        }
    }
}
