/*
 * Drives relay outputs on the target device. Each relay input port is mapped at creation to a pair
 * of bit masks, and a value arriving on a port sends that pair to the subscribed IRelayInterface
 * through SetHardwareRelays. When there is no live interface, or a connection-based one is
 * disconnected, the port is queued instead, keeping only the latest port per relay number.
 * EvaluateActivePsorts replays the queue after a target id change, when the target becomes valid
 * and when a relay interface is subscribed. Subscription picks the first IRelayInterface the
 * provider returns for the live device.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Data.Releases;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Relay;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    internal sealed class RelayOutputBlockModel : OutputDeviceBlockModel<IRelayInterface>
    {
        #region Constructors/Destructors

        public RelayOutputBlockModel(RuntimeWorkflowModel parentWorkflow, INotifyInitialized parentNotify,
            IDevicesManager devicesManager, FunctionalInterfaceProvider iFnProvider,
            IFunctionalInterfaceRepository<IRelayInterface> ifnRepository, Guid fullId, object id,
            WorkflowScheduleModes innerRefresh, Guid innerRefreshModeId, Guid outerRefreshModeId)
            : base(parentWorkflow, parentNotify, BlockTypes.RelayOutput, devicesManager, iFnProvider, ifnRepository,
                fullId, id, innerRefresh, innerRefreshModeId, outerRefreshModeId)
        {
            // Both collections are created before SubscribeInternalEvents, so that the
            // subscription callback, which flushes the queue, finds them.
            _activePortToPinTranslation = new Dictionary<IPortDescriptor, Tuple<uint, uint>>();
            _relaysToBeUpdated = new List<RelayPort>();
            SubscribeInternalEvents();
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// Maps each relay port descriptor to the two values passed to SetHardwareRelays;
        /// OnPortCreated fills it and OnPortRemoved empties it.
        /// </summary>
        private readonly Dictionary<IPortDescriptor, Tuple<uint, uint>> _activePortToPinTranslation;
        /// <summary>
        /// Ports whose values arrived while the relay interface was unavailable, at most one per
        /// relay number, in arrival order.
        /// </summary>
        private readonly List<RelayPort> _relaysToBeUpdated;

        #endregion
        
        #region Methods (Overriden)

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            var run = false;
            waitingForBlocks = null;

            if (initiator is RelayPort port) // Relay's input port
            {
                run = true;
                // A live interface that is not connection-based counts as ready; a
                // connection-based one must report IsConnected.
                var relayInterface = LiveInterface?.LiveInterface as IConnectionBasedLiveInterface;
                if (LiveInterface != null 
                    && (relayInterface == null || relayInterface.IsConnected))
                {
                    if (_activePortToPinTranslation.TryGetValue(port.PortDescriptor, out var connectionMask))
                        LiveInterface.SetHardwareRelays(connectionMask.Item1, connectionMask.Item2);
                }
                else
                {
                    var portExtension = extractPortExtension(port.PortDescriptor.Identifier);
                    // Walking backwards lets RemoveAt run without skipping items. An earlier
                    // queued port for the same relay is dropped, so only the newest value is
                    // replayed.
                    for (var i = _relaysToBeUpdated.Count - 1; i >= 0; i--)
                    {
                        var queuedExtension = extractPortExtension(_relaysToBeUpdated[i].PortDescriptor.Identifier);
                        if (portExtension == queuedExtension)
                            _relaysToBeUpdated.RemoveAt(i);
                    }
                    _relaysToBeUpdated.Add(port);
                }
            }
            else if (ReferenceEquals(initiatorDescriptor, OutputDeviceDescriptors.ConnectPortDescriptor)
                    || ReferenceEquals(initiatorDescriptor, OutputDeviceDescriptors.DisconnectPortDescriptor))
            {
                // Connect and disconnect only mark the block as run; no relay is set here.
                run = true;
            }

            return run;
        }
        
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            
            // The old device's interface is released before the new one is looked up and the queue
            // is flushed.
            UnsubscribeTargetDeviceInterface(null);
            
            SubscribeInternalEvents();
            
            EvaluateActivePsorts();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            
            if (isTargetValid)
            {
                SubscribeInternalEvents();
                
                EvaluateActivePsorts();
            }
            else
            {
                UnsubscribeTargetDeviceInterface(null);
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            var pLabel = port.PortDescriptor.Identifier;

            if (pLabel.EndsWith(RelayOutputBlockDescriptors.Relay1.Identifier, StringComparison.Ordinal))
            {
                var pExtension = extractPortExtension(pLabel);
                // For an identifier whose extension is "3", pValue is 2 and the bit is 1u<<2 = 4.
                // Relay1-suffixed ports pair it with 0, and Relay2-suffixed ones pair it with the
                // same bit. A non-numeric extension makes int.Parse throw, and Dictionary.Add
                // throws if the descriptor is already mapped.
                var pValue = int.Parse(pExtension) - 1;
                _activePortToPinTranslation.Add(port.PortDescriptor, new Tuple<uint, uint>(1u<<pValue,0));
            }
            else if(pLabel.EndsWith(RelayOutputBlockDescriptors.Relay2.Identifier, StringComparison.Ordinal))
            {
                var pExtension = extractPortExtension(pLabel);
                var pValue = int.Parse(pExtension) - 1;
                _activePortToPinTranslation.Add(port.PortDescriptor, new Tuple<uint, uint>(1u << pValue, 1u << pValue));
            }
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            base.OnPortRemoved(port);
            
            _activePortToPinTranslation.Remove(port.PortDescriptor);
        }

        #endregion

        #region Methods (Protected)

        protected override void OnTargetDeviceInterfaceSubscribed(IRelayInterface subscribedDevice)
        {
            base.OnTargetDeviceInterfaceSubscribed(subscribedDevice);
            
            EvaluateActivePsorts();
        }

        #endregion

        #region Methods (Private)

        private void SubscribeInternalEvents()
        {
            if (DeviceLocator?.LiveDevice != null)
            {
                var fInterfaces = m_ifnProvider.GetFunctionalInterfaces(DeviceLocator.LiveDevice);

                if (fInterfaces != null)
                {
                    for (var i = 0; i < fInterfaces.Length; i++)
                    {
                        var iRelayInterface = fInterfaces[i] as IRelayInterface;
                        if (iRelayInterface != null)
                        {
                            SubscribeTargetDeviceInterface(iRelayInterface);
                            return;
                        }
                    }
                }
            }
        }

        private void EvaluateActivePsorts()
        {
            if (LiveInterface != null)
            {
                // Queued ports are applied in arrival order, and a port no longer in the map is
                // skipped. The queue is kept while there is still no interface, and IsConnected is
                // not checked here.
                foreach (var relayPort in _relaysToBeUpdated)
                {
                    if (_activePortToPinTranslation.TryGetValue(relayPort.PortDescriptor, out var connectionMask))
                        LiveInterface.SetHardwareRelays(connectionMask.Item1, connectionMask.Item2);
                }
                _relaysToBeUpdated.Clear();
            }
        }

        private static string extractPortExtension(string pLabel)
        {
            // Drops the last two characters and then the first five: "Relay12ab" becomes "Relay12"
            // and then "12". Labels shorter than seven characters make Substring throw.
            var pValue = pLabel.Substring(0, pLabel.Length - 2); // Ignore Output port label
            return pValue.Substring(5); // Remove "Relay" prefix from rest of port label
        }

        #endregion
    }
}
