namespace A
{
    using System;
    using System.Collections.Generic;

    using Torverex.Contracts;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Interfaces.DigitalInput;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Provides the Runtime implementation of the DigitalInput BlockType.
    /// </summary>
    internal sealed class DKB : YFB<IDigitalInputInterface>
    {
        /// <summary>
        /// Contains ports to add when all library elements (blocks/device/ports)
        /// are initialized. Generally used to support a variable number of ports on
        /// this block (each port correspond to a digital input on the device).
        /// </summary>
        private readonly HashSet<string> portsPendingAdding;

        /// <summary>
        /// Initializes a new instance of the <see cref="DKB" /> class.
        /// </summary>
        /// <param name="referencedModel">A reference to the workflow that owns this block.</param>
        /// <param name="initializer">An object that notifies when the workflow is initialized.</param>
        /// <param name="correspondingBlock">The type of block handled by the current instance.</param>
        /// <param name="devicesManager">A library of devices that exist on the system.</param>
        /// <param name="functionalInterfaceProvider">An object that knows how to get functional interfaces.</param>
        /// <param name="functionalInterfaceRepository">An object that contains cached references to functional interfaces.</param>
        /// <param name="correspondingBlockId">The unique identifier of the corresponding block.</param>
        /// <param name="id">The unique identifier of the block represented by this instance.</param>
        /// <param name="scheduleMode">The scheduling policy for this block.</param>
        /// <param name="testBlockIdGuid">The unique identifier of the device to target.</param>
        /// <param name="deviceTypeId">The unique identifier of the supported device type.</param>
        public DKB(RuntimeWorkflowModel referencedModel, INotifyInitialized initializer, IBlockType correspondingBlock, DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider, FunctionalInterfaceRepository<IDigitalInputInterface> functionalInterfaceRepository, Guid correspondingBlockId, object id, WorkflowScheduleModes scheduleMode, Guid testBlockIdGuid, Guid deviceTypeId)
            : base(referencedModel, initializer, correspondingBlock, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, correspondingBlockId, id, scheduleMode, testBlockIdGuid, deviceTypeId)
        {
            // Created before AttachFunctionalInterface, because SyncInputs adds entries for input
            // ports that do not exist yet.
            this.portsPendingAdding = new HashSet<string>();
            this.AttachFunctionalInterface();
        }

        /// <summary>
        /// Called when the block should perform the operation for which it is intended.
        /// </summary>
        /// <param name="initiator">A reference to the object that triggered execution.</param>
        /// <param name="initiatorDescriptor">A descriptor that identifies the type of object that triggered execution.</param>
        /// <param name="remoteInitiator">A port that is related to the object that triggered execution.</param>
        /// <returns>True if the block was successfully run, false otherwise.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        /// <summary>
        /// Called when the target id has changed.
        /// </summary>
        /// <param name="newTargetId">The value requested.</param>
        /// <param name="oldTargetId">The value that is being replaced.</param>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            this.AttachFunctionalInterface();
        }

        /// <summary>
        /// Called when this instance is or is not targeting a device of the appropriate type.
        /// </summary>
        /// <param name="isTargetValid">A value indicating whether this instance is valid.</param>
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            if (isTargetValid)
            {
                this.AttachFunctionalInterface();
            }
        }

        /// <summary>
        /// Occurs when the live device represented by this block has changed.
        /// </summary>
        /// <param name="newLiveDevice">The new value of the reference.</param>
        /// <param name="oldLiveDevice">The previous value of the reference.</param>
        protected override void HandleLiveDeviceChanged(ILiveDevice newLiveDevice, ILiveDevice oldLiveDevice)
        {
            base.HandleLiveDeviceChanged(newLiveDevice, oldLiveDevice);
            this.AttachFunctionalInterface();
        }

        /// <summary>
        /// Called after the target functional interface has been attached and initialized.
        /// </summary>
        /// <param name="functionalInterface">The functional interface to initialize.</param>
        protected override void InitializeCachedInterface(IDigitalInputInterface functionalInterface)
        {
            base.InitializeCachedInterface(functionalInterface);
            // Ports are synced before subscribing, so the initial state is written before any
            // change events arrive.
            this.SyncInputs(functionalInterface);
            functionalInterface.DigitalInputChanged += this.OnDigitalInputChanged;
            this.BA(functionalInterface);
        }

        /// <summary>
        /// Called when the target functional interface is about to be detached.
        /// </summary>
        /// <param name="functionalInterface">The functional interface to tear down.</param>
        protected override void BeforeTearDownCachedInterface(IDigitalInputInterface functionalInterface)
        {
            base.BeforeTearDownCachedInterface(functionalInterface);
            functionalInterface.DigitalInputChanged -= this.OnDigitalInputChanged;
        }

        /// <summary>
        /// Called when a port is added to this block.
        /// </summary>
        /// <param name="port">The port that was added.</param>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // Only ports that were recorded as missing during a sync get an initial value. Their
            // names are "Input" plus a 1-based number, so "Input3" reads bit 2 of the bitmask.
            if (this.portsPendingAdding.Remove(port.Identifier))
            {
                int n = int.Parse(port.Identifier.Substring("Input".Length)) - 1;
                ((RuntimeDataPort<bool>)port).SetValueFromOwner(this, (this.CachedFunctionalInterface.Bitmask & (1 << n)) != 0);
                // The block is rescheduled so the value set after creation reaches downstream
                // blocks.
                this.Owner.ScheduleBlock(this);
            }
        }

        /// <summary>
        /// Locates the functional interface that is connected to by this block, and
        /// registers event handlers on it's events.
        /// </summary>
        private void AttachFunctionalInterface()
        {
            // The handler is removed from the previous interface first, so re-attaching does not
            // stack duplicate subscriptions.
            if (this.CachedFunctionalInterface != null)
            {
                this.CachedFunctionalInterface.DigitalInputChanged -= this.OnDigitalInputChanged;
                this.BA(null);
            }
            if (base.GetInterface()?.LiveDevice != null)
            {
                IFunctionalInterface[] functionalInterfaces = base.FunctionalInterfaceProvider.GetFunctionalInterfaces(base.GetInterface().LiveDevice);
                if (functionalInterfaces != null)
                {
                    for (int i = 0; i < functionalInterfaces.Length; i++)
                    {
                        IDigitalInputInterface functionalInterface = functionalInterfaces[i] as IDigitalInputInterface;
                        if (functionalInterface != null)
                        {
                            this.SyncInputs(functionalInterface);
                            functionalInterface.DigitalInputChanged += this.OnDigitalInputChanged;
                            this.BA(functionalInterface);
                            // Only the first digital input interface on the device is used.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the state of the targeted hardware to this block.
        /// </summary>
        /// <param name="functionalInterface">The target functional interface.</param>
        private void SyncInputs(IDigitalInputInterface functionalInterface)
        {
            // Bit mask for input index; shifted once per input, so input 1 is bit 0. Inputs beyond
            // 31 overflow the int shift.
            int num = 1;
            for (int index = 0; index < functionalInterface.InputCount; ++index)
            {
                string key = QXB.H(index + 1);
                RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)this.GetPort(key);
                if (port != null)
                {
                    port.SetValueFromOwner(this, (functionalInterface.Bitmask & num) != 0);
                }
                else
                {
                    // A port that does not exist yet is remembered and gets its value from
                    // OnPortCreated once it is added.
                    this.portsPendingAdding.Add(key);
                }
                num <<= 1;
            }
        }

        /// <summary>
        /// Syncs the state of the targeted hardware to this block.
        /// </summary>
        /// <param name="sender">The object that triggered this event.</param>
        /// <param name="e">Contains event/transitional data.</param>
        private void OnDigitalInputChanged(object sender, DigitalInputChangedEventArgs e)
        {
            // An input whose port has not been created yet is skipped; OnPortCreated reads its
            // value from the bitmask once the port is added.
            string key = QXB.H(e.Index + 1);
            RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)this.GetPort(key);
            if (port != null)
            {
                port.SetValueFromOwner(this, e.Value != 0);
            }
        }
    }
}
