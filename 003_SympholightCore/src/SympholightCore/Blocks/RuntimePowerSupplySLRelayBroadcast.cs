using Autofac;

using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Relay;
using Torverex.Devices.Interfaces.Relay.Settings;

using Newtonsoft.Json.Linq;

using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Library;

using System;
using System.Collections.Generic;

namespace SympholightCore.Blocks
{
    /// <summary>
    /// Runtime side of the relay broadcast block: event ports drive the relays of the bound relay
    /// interface, and requests that arrive while it is unavailable are held until it binds or
    /// unbinds.
    /// </summary>
    internal sealed class RuntimePowerSupplySLRelayBroadcast : BlockManagedRuntimeBlock<IRelayInterface>
    {


        /// <summary>
        /// Maps the descriptor for each port to a tuple, indicating the {On, Off} relay flags to trip for that port.
        /// </summary>
        private readonly Dictionary<IPortDescriptor, Tuple<uint, uint>> _relayFlagMap;

        #region Port State Variables

        /// <summary>
        /// A list of the ports that have been enabled but have not had their corresponding
        /// relays checked / set.
        /// </summary>
        private readonly List<WLE> _pendingPortsList;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimePowerSupplySLRelayBroadcast" />
        /// class.
        /// </summary>
        /// <param name="workflow">Owning workflow.</param>
        /// <param name="workflowEngineHooks">Provides root runtime workflow engine week pointer.</param>
        /// <param name="devicesManager">The devices manager.</param>
        /// <param name="functionalInterfaceProvider">Provider for functional interfaces.</param>
        /// <param name="functionalInterfaceRepository">Repository of loaded functional interfaces.</param>
        /// <param name="runtimeBlockId">Workflow runtime block identifier.</param>
        /// <param name="id">Block name.</param>
        /// <param name="scheduleMode">Workflow schedule mode for this block.</param>
        /// <param name="modelId">Id of the model this block was created from.</param>
        /// <param name="targetId">Id of the target object this block is bound to.</param>
        public RuntimePowerSupplySLRelayBroadcast(RuntimeWorkflowModel workflow, INotifyInitialized workflowEngineHooks, DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider, FunctionalInterfaceRepository<IRelayInterface> functionalInterfaceRepository, Guid runtimeBlockId, object id, WorkflowScheduleModes scheduleMode, Guid modelId, Guid targetId)
            : base(workflow, workflowEngineHooks, PowerSupplySLRelayBroadcast.BlockType, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, runtimeBlockId, id, scheduleMode, modelId, targetId)
        {
            // Both collections must exist before TrySetMatchingTarget runs, because binding can
            // trigger the base class's unbind path, which reads the pending list.
            _relayFlagMap = new Dictionary<IPortDescriptor, Tuple<uint, uint>>();
            _pendingPortsList = new List<WLE>();

            // Binding is attempted at once so a block created with a device already present can
            // act on its first event.
            TrySetMatchingTarget();
        }

        #endregion

        /// <summary>
        /// Called when this block should run.
        /// </summary>
        /// <param name="initiator">A port descriptor or an object based on a port descriptors initiator.</param>
        /// <param name="initiatorDescriptor">A port descriptor or a port descriptors initiator.</param>
        /// <param name="remoteInitiator">Port that initiated this block run.</param>
        /// <param name="waitingForBlocks">Output: Any blocks this block is waiting for before it can run.</param>
        /// <param name="blockRequestedReschedule">Input/Output. Indicates if the block should be rescheduled for running after this cycle.</param>
        /// <returns>True if the block should run. False otherwise.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            bool shouldRun = false;
            waitingForBlocks = null;

            // Only event ports carry a relay request; the other initiators handled below just let
            // the block run.
            if (initiator is WLE enablerPort)
            {
                // Respond to port activation.
                shouldRun = true;

                // A live interface that is not connection based is treated as always reachable;
                // one that is must report IsConnected before the relays are written.
                IConnectionBasedLiveInterface connectionBasedLiveInterface = ((IFunctionalInterface)LiveInterface)?.LiveInterface as IConnectionBasedLiveInterface;

                // If the relay is available and the port being run is one of the ports we can service, modify the
                // relay's relays to provide the requested voltage.
                if (LiveInterface != null && (connectionBasedLiveInterface == null || connectionBasedLiveInterface.IsConnected))
                {
                    // Ports with no entry in the map are ignored. These are ports whose identifier
                    // ends in neither "-M1" nor "-M2".
                    if (_relayFlagMap.TryGetValue(enablerPort.PortDescriptor, out Tuple<uint, uint> relayFlags))
                        LiveInterface.SetHardwareRelays(relayFlags.Item1, relayFlags.Item2);
                }
                else
                {
                    // Strip trailing port designator, then strip preceding M for 'M1'
                    string newIdentifier = GetRelayIdNumberFromPortId(enablerPort.PortDescriptor.Identifier);

                    // Remove cached entries of ON and OFF blocks originating from the same relay
                    for (int i = _pendingPortsList.Count - 1; i >= 0; --i)
                    {
                        // Pending entries are compared by relay number, not by port. A newer
                        // request replaces any earlier one for the same relay, so only the last ON
                        // or OFF is replayed.
                        string oldIdentifier = GetRelayIdNumberFromPortId(_pendingPortsList[i].PortDescriptor.Identifier);

                        // The loop runs in reverse so that RemoveAt does not skip the entry that
                        // follows a removed one.
                        if (newIdentifier == oldIdentifier)
                            _pendingPortsList.RemoveAt(i);
                    }

                    // At most one entry per relay number stays queued; CheckOperateOnPendingPorts
                    // clears the list once it has been applied.
                    _pendingPortsList.Add(enablerPort);
                }
            }
            else if ((initiatorDescriptor == WorkflowExecutionModel.BlockShutdownEvent) || (initiatorDescriptor == WorkflowExecutionModel.BlockCleanupEvent))
            {
                // Shutdown and cleanup events must return true so the base class can run its
                // teardown for this block.
                shouldRun = true;
            }

            return shouldRun;
        }

        #region Functional Interface Binding

        /// <inheritdoc />
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // The old interface is dropped before searching the new target, so a failed search
            // leaves the block unbound rather than pointing at the previous device.
            BindLiveInterfaceInternal(null);

            TrySetMatchingTarget();

            // A new binding applies any requests queued while the target was missing.
            CheckOperateOnPendingPorts();
        }

        /// <inheritdoc />
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                TrySetMatchingTarget();

                // Queued requests are replayed only once the target is valid again and binding has
                // been attempted.
                CheckOperateOnPendingPorts();
            }
            else
            {
                // An invalid target unbinds, which through UnbindLiveInterfaceInternal also
                // processes the pending list.
                BindLiveInterfaceInternal(null);
            }
        }

        #endregion

        #region Port Events

        /// <inheritdoc />
        protected override void OnPortCreated(RuntimePort port)
        {
            // Call the base first to fulfill any obligation to past behavior
            base.OnPortCreated(port);

            // The relay number is taken from the identifier, so port identifiers must follow the
            // layout GetRelayIdNumberFromPortId expects, or int.Parse throws.
            string portIdentifier = port.PortDescriptor.Identifier;

            // Strip trailing port designator, then strip preceding M for 'M1'
            if (portIdentifier.EndsWith("-M1", StringComparison.Ordinal))
            {
                // Relay numbers start at 1 and bit positions at 0. Relay 1 maps to bit 0 (mask 1),
                // relay 3 to bit 2 (mask 4). A relay number above 32 shifts past the width of
                // uint.
                int forceToRelayBit = int.Parse(GetRelayIdNumberFromPortId(portIdentifier)) - 1;

                // The tuple is {On, Off}, as passed to SetHardwareRelays. Dictionary.Add throws if
                // the same descriptor is created twice without being removed.
                _relayFlagMap.Add(port.PortDescriptor, new Tuple<uint, uint>(1U << forceToRelayBit, 0));
            }
            else if (portIdentifier.EndsWith("-M2", StringComparison.Ordinal))
            {
                int relayIdentifier = int.Parse(GetRelayIdNumberFromPortId(portIdentifier)) - 1;
                int forceToRelayBit = relayIdentifier;

                _relayFlagMap.Add(port.PortDescriptor, new Tuple<uint, uint>(1U << forceToRelayBit, 1U << relayIdentifier));
            }
        }

        /// <inheritdoc />
        protected override void OnPortRemoved(RuntimePort port)
        {
            // Call the base first to fulfill any obligation to past behavior
            base.OnPortRemoved(port);

            // Removing the entry means later events from this port are ignored. Any already queued
            // for it are skipped when the pending list is replayed.
            _relayFlagMap.Remove(port.PortDescriptor);
        }

        #endregion

        #region Interface Binding

        /// <inheritdoc />
        protected override void UnbindLiveInterfaceInternal(IRelayInterface previousInterface)
        {
            base.UnbindLiveInterfaceInternal(previousInterface);

            // Pending requests are retried when the interface unbinds. CheckOperateOnPendingPorts
            // does nothing unless LiveInterface is still set at this point.
            CheckOperateOnPendingPorts();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Binds the first IRelayInterface the repository reports for the current device. With no
        /// device, no interfaces or no relay interface, the current binding is left as it is.
        /// </summary>
        private void TrySetMatchingTarget()
        {
            // Only attempt to grab interface or folder instance if our device is not null
            if (CurrentDevice != null)
            {
                IFunctionalInterface[] functionalInterfaceProviders = Repository.GetFunctionalInterfaces(CurrentDevice);

                if (functionalInterfaceProviders != null)
                {
                    for (int j = 0; j < functionalInterfaceProviders.Length; ++j)
                    {
                        if (functionalInterfaceProviders[j] is IRelayInterface relayInterface)
                        {
                            BindLiveInterfaceInternal(relayInterface);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the queued requests in arrival order, then empties the queue. While
        /// LiveInterface is null the queue is kept unchanged.
        /// </summary>
        private void CheckOperateOnPendingPorts()
        {
            // No use updating the device untill it's online.
            if (LiveInterface != null)
            {
                foreach (WLE pendingPort in _pendingPortsList)
                {
                    if (_relayFlagMap.TryGetValue(pendingPort.PortDescriptor, out Tuple<uint, uint> relayFlags))
                        LiveInterface.SetHardwareRelays(relayFlags.Item1, relayFlags.Item2);
                }

                _pendingPortsList.Clear();
            }
        }

        /// <summary>
        /// Drops the last two characters and then the first five. Identifiers shorter than seven
        /// characters throw ArgumentOutOfRangeException.
        /// </summary>
        private static string GetRelayIdNumberFromPortId(string portId)
        {
            return portId.Substring(0, portId.Length - 2).Substring(5);
        }

        #endregion
    }
}
