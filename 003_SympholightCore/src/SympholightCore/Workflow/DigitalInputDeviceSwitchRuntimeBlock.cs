/*
 * Mirrors a device's digital inputs onto boolean data ports named "Input 1" to "Input N", with bit
 * i of the interface's Bitmask feeding "Input i+1". UpdateDevice drops any bound interface and
 * binds the first IDigitalInputInterface the provider lists for the source device's live device.
 * It runs at construction and again when the target ID changes, when the target becomes valid or
 * when the live device changes; the repository's add event binds through OnInterfaceAdded.
 * CreatePorts writes the current bits into ports that already exist and records the others as
 * pending, OnPortCreated fills each pending port once it appears, and DigitalInputChanged events
 * keep every port current afterwards.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow
{
    /// <summary>
    /// Digital In.
    /// </summary>
    internal sealed class DigitalInputDeviceSwitchRuntimeBlock : PhysicalDeviceSwitchRuntimeBlock<IDigitalInputInterface>
    {
        #region Private Fields

        /// <summary>
        /// Identifiers of inputs whose port did not exist yet when CreatePorts ran. CreatePorts
        /// adds to it, OnPortCreated removes from it, and it is emptied whenever the interface is
        /// dropped, so a pending entry implies a bound interface.
        /// </summary>
        private readonly HashSet<string> m_unconfiguredPortIdentifiers;

        #endregion Private Fields

        public DigitalInputDeviceSwitchRuntimeBlock(RuntimeWorkflowModel parent,
                                                    INotifyInitialized lifecycle,
                                                    IBlockType blockType,
                                                    IDevicesManager devicesManager,
                                                    FunctionalInterfaceProvider functionalInterfaceProvider,
                                                    IFunctionalInterfaceRepository<IDigitalInputInterface> functionalInterfaceRepository,
                                                    Guid id,
                                                    object tag,
                                                    WorkflowScheduleModes scheduleModes,
                                                    Guid executionOrderPosition,
                                                    Guid originalExecutionOrderPosition)
            : base(parent, lifecycle, blockType, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, id, tag, scheduleModes, executionOrderPosition, originalExecutionOrderPosition)
        {
            this.m_unconfiguredPortIdentifiers = new HashSet<string>();

            // Binds here because the base constructor sets the source device without raising
            // OnLiveDeviceChanged.
            UpdateDevice();
        }

        /// <summary>
        /// Always true
        /// </summary>
        protected override bool RunInternal(object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule)
        {
            // Port values are pushed by the input event and by port creation rather than computed
            // here, so a run waits for nothing and reports success.
            waitingForBlocks = null;
            return true;
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            UpdateDevice();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            // Only a target becoming valid rebinds; a target becoming invalid leaves the current
            // interface and ports as they are.
            if (isTargetValid)
            {
                UpdateDevice();
            }
        }

        protected override void OnLiveDeviceChanged(ILiveDevice previousDevice, ILiveDevice device)
        {
            base.OnLiveDeviceChanged(previousDevice, device);

            UpdateDevice();
        }

        protected override void OnInterfaceAdded(IDigitalInputInterface targetInterface)
        {
            base.OnInterfaceAdded(targetInterface);

            // Ports are filled before the change event is hooked. SetInterface then stores the
            // interface again, since the repository handler has already stored it, and reattaches
            // its connection handler.
            CreatePorts(targetInterface);

            targetInterface.DigitalInputChanged += OnDigitalInputChanged;

            SetInterface(targetInterface);
        }

        protected override void OnInterfaceRemoved(IDigitalInputInterface targetInterface)
        {
            base.OnInterfaceRemoved(targetInterface);

            targetInterface.DigitalInputChanged -= OnDigitalInputChanged;
            // Pending ports are forgotten together with the interface, so OnPortCreated does not
            // read bits from an interface that is gone.
            this.m_unconfiguredPortIdentifiers.Clear();
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            // Remove returns true only for a pending identifier, so each pending port gets its
            // initial value once, and ports created for other reasons pass through untouched.
            if (this.m_unconfiguredPortIdentifiers.Remove(port.Identifier))
            {
                // Set the current value immediately after creation
                var bitIndex = int.Parse(port.Identifier.Substring("Input ".Length)) - 1;
                // The index above strips the "Input " prefix and the 1-based numbering. "Input 3"
                // gives bitIndex 2, so the bit tested below is Bitmask & 4, because the shift
                // binds tighter than &.
                var dataPort = (RuntimeDataPort<bool>)port;
                // Interface is non-null here: only CreatePorts fills the pending set, and it is
                // cleared whenever the interface is dropped.
                dataPort.SetValueFromOwner(this, (Interface.Bitmask & 1 << bitIndex) != 0);
                Owner.ScheduleBlock(this);
            }
        }

        private void UpdateDevice()
        {
            // The old interface is unhooked and unbound, and its pending ports are forgotten,
            // before a new one is chosen, so it stops feeding the ports first.
            if (Interface != null)
            {
                Interface.DigitalInputChanged -= OnDigitalInputChanged;
                SetInterface(null);
                this.m_unconfiguredPortIdentifiers.Clear();
            }

            // Without a live device the block stays unbound and its ports keep their last values.
            if (SourceDevice?.LiveDevice != null)
            {
                var digitalInterfaces = this.m_functionalInterfaceProvider.GetFunctionalInterfaces(SourceDevice.LiveDevice);
                if (digitalInterfaces != null)
                {
                    for (var i = 0; i < digitalInterfaces.Length; i++)
                    {
                        if (digitalInterfaces[i] is IDigitalInputInterface targetInterface)
                        {
                            CreatePorts(targetInterface);

                            targetInterface.DigitalInputChanged += OnDigitalInputChanged;

                            SetInterface(targetInterface);
                            break;
                        }
                    }
                }
            }
        }

        private void CreatePorts(IDigitalInputInterface digitalInputInterface)
        {
            // bit stays equal to 1 << i: for i = 0 it is 1, and for i = 3 it is 8, the mask for
            // "Input 4".
            var bit = 1;
            for (var i = 0; i < digitalInputInterface.InputCount; i++)
            {
                var identifier = string.Format("{0}{1}", "Input ", (i + 1));
                // GetPort yields null for a port that has not been created yet, and that
                // identifier then waits in the pending set.
                var port = (RuntimeDataPort<bool>)GetPort(identifier);
                if (port != null)
                {
                    port.SetValueFromOwner(this, (digitalInputInterface.Bitmask & bit) != 0);
                }
                else
                {
                    this.m_unconfiguredPortIdentifiers.Add(identifier);
                }

                bit <<= 1;
            }
        }

        private void OnDigitalInputChanged(object sender, DigitalInputChangedEventArgs e)
        {
            // The event's Index is zero-based like i in CreatePorts, so Index 0 updates "Input 1".
            // A missing port is skipped, and any nonzero Value reads as true.
            var key = string.Format("{0}{1}", "Input ", (e.Index + 1));
            var port = (RuntimeDataPort<bool>)GetPort(key);
            port?.SetValueFromOwner(this, e.Value != 0);
        }
    }
}
