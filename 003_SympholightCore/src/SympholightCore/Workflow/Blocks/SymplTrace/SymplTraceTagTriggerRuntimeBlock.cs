/*
 * Watches SymplTrace tracking messages for one tag address and fires a detected trigger when the
 * tag appears and a lost trigger when it stops appearing. OnTrackingTagDetectionTransmitted stamps
 * the time of each matching message and fires detected only when the state changes to detected.
 * OnTimerElapsed fires lost once the discovery timeout has passed. OnPropertyChanged supplies the
 * address, discoverer and timeout, and OnDestroy detaches the handler from the repository event.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.SymplTrace
{
    internal sealed partial class SymplTraceTagTriggerRuntimeBlock : RuntimeBlock
    {
        private readonly ISymplTraceInterfaceRepository _symplTraceTagRepository;
        private readonly RuntimeTrigger _detectedTrigger;
        private readonly RuntimeTrigger _lostTrigger;

        private string _tagAddress;
        private string _discoverer;
        private long _discoveryTimeout;
        /// <summary>
        /// Written by the message handler and read by the timer callback; volatile keeps each side
        /// seeing the other's writes.
        /// </summary>
        private volatile bool _tagDetected;
        private long _lastDetectionTimestamp;

        /// <summary>
        /// Port input has no effect; the block acts only through the handler and the timer.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _symplTraceTagRepository.TrackingTagDetectionTransmitted -= OnTrackingTagDetectionTransmitted;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == SymplTraceTagTriggerBlock.TagAddressProperty)
            {
                _tagAddress = ((RuntimeStringProperty)property).Value;
            }
            else if (property.Descriptor == SymplTraceTagTriggerBlock.DiscovererProperty)
            {
                _discoverer = ((RuntimeStringProperty)property).Value;
            }
            else if (property.Descriptor == SymplTraceTagTriggerBlock.DiscoveryTimeoutProperty)
            {
                // Scaled to match the microsecond counter. A value of 5 gives 5,000,000, so the
                // tag counts as lost after more than five seconds without a match.
                _discoveryTimeout = ((RuntimeInt64Property)property).Value * 1000000L;
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);

            // Tested only on timer ticks, so lost fires at the first tick past the timeout.
            // Clearing the flag lets the next match fire detected again.
            if (_tagDetected && HighResolutionCounter.Microseconds - _lastDetectionTimestamp > _discoveryTimeout)
            {
                _tagDetected = false;
                _lostTrigger.Fire();
            }
        }

        private void OnTrackingTagDetectionTransmitted(object sender, ValueEventArgs<JObject> e)
        {
            // Exceptions from reading the message, casting the sender or firing the trigger are
            // caught and dropped here rather than reaching the event source.
            try
            {
                // A message without tagSN yields null, which matches only while no tag address is
                // set.
                if (e.Value["msgType"]?.Value<string>() == "pos")
                {
                    string id = e.Value["tagSN"]?.Value<string>();
                    if (id == _tagAddress)
                    {
                        var tagInterface = (ISymplTraceController)sender;
                        // An empty discoverer accepts any controller. Otherwise it must equal the
                        // device name, a slash, the interface identifier and a table suffix.
                        if (!string.IsNullOrEmpty(_discoverer) && _discoverer != tagInterface.Device.Name + "/" + tagInterface.LiveInterface.GetIdentifierString() + StringTable.Get(19077))
                            return;

                        _lastDetectionTimestamp = HighResolutionCounter.Microseconds;

                        if (!_tagDetected)
                        {
                            _tagDetected = true;
                            _detectedTrigger.Fire();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
