namespace A
{
    using System;
    using System.Collections.Generic;
    using Torverex.Base.Logging;
    using Torverex.Base.Data;
    using Torverex.Contracts;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Interfaces.Dmx;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Provides the Runtime implementation of the DMXListenIn BlockType.
    /// </summary>
    internal sealed class VKB : YFB<IDmxInterface>
    {
        /// <summary>
        /// The maximum number of dmx packet we should keep in queue.
        /// </summary>
        private const int PacketQueueSizeMax = 100;

        /// <summary>
        /// Static count of dmx blocks.
        /// </summary>
        private static int blockCount;

        /// <summary>
        /// The index of the first channel port.
        /// </summary>
        private readonly int firstChannelPortIndex;

        /// <summary>
        /// The index of the channel number property.
        /// </summary>
        private readonly int firstChannelPropertyIndex;

        /// <summary>
        /// The queue that temporary hold the packets received.
        /// </summary>
        private readonly Queue<DmxDataReceivedEventArgs> queuePacket;

        /// <summary>
        /// Initializes a new instance of the <see cref="VKB" /> class.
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
        public VKB(RuntimeWorkflowModel referencedModel, INotifyInitialized initializer, IBlockType correspondingBlock, DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider, FunctionalInterfaceRepository<IDmxInterface> functionalInterfaceRepository, Guid correspondingBlockId, object id, WorkflowScheduleModes scheduleMode, Guid testBlockIdGuid, Guid deviceTypeId)
            : base(referencedModel, initializer, correspondingBlock, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, correspondingBlockId, id, scheduleMode, testBlockIdGuid, deviceTypeId)
        {
            this.queuePacket = new Queue<DmxDataReceivedEventArgs>();
            this.AttachFunctionalInterface();
            // Ports and properties existing after construction are fixed ones. Channel ports added
            // later start at these indices and are paired with two properties each.
            this.firstChannelPortIndex = this.Ports.Count;
            this.firstChannelPropertyIndex = this.Properties.Count;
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
            bool ret = false;
            waitingForBlocks = null;

            // Get the number of packet to process
            int num = 0;
            // The queue is filled from device events on another thread, so every access goes
            // through the owner's thread barrier.
            this.Owner.ThreadBarrier(delegate
            {
                num = this.queuePacket.Count;
            });

            while (num > 0)
            {
                DmxDataReceivedEventArgs e = null;
                ret = true;
                this.Owner.ThreadBarrier(delegate
                {
                    e = this.queuePacket.Dequeue();
                    num = this.queuePacket.Count;
                });

                // Each channel port needs a channel and an offset property
                if ((this.Ports.Count - firstChannelPortIndex) * 2 != this.Properties.Count - firstChannelPropertyIndex)
                {
                    return false;
                }

                for (int i = firstChannelPortIndex; i < this.Ports.Count; ++i)
                {
                    RuntimeDataPort port = this.Ports[i] as RuntimeDataPort;
                    // Each channel port N after the first index uses channel property 2N as its
                    // 1-based DMX port index and channel property 2N+1 as the byte offset in the
                    // packet; channel properties follow the fixed ones.
                    RuntimeBlockProperty<long> channelIndex = this.Properties[firstChannelPropertyIndex + (i - firstChannelPortIndex) * 2] as RuntimeBlockProperty<long>;
                    RuntimeBlockProperty<long> offset = this.Properties[firstChannelPropertyIndex + (i - firstChannelPortIndex) * 2 + 1] as RuntimeBlockProperty<long>;
                    if (port != null && channelIndex != null && offset != null)
                    {
                        long currentChannelIndex = channelIndex.Value;
                        long currentOffset = offset.Value;

                        // The channel property is 1-based while PortIndex is 0-based. Offsets
                        // beyond the valid data length are ignored, so short packets leave the
                        // port unchanged.
                        if (currentChannelIndex == e.PortIndex + 1 && currentOffset >= 0 && currentOffset < e.ValidLength)
                        {
                            byte value = e.Data[currentOffset];
                            if (port.DataType == DataTypes.SignedInt32)
                            {
                                ((RuntimeDataPort<long>)port).SetValueFromOwner(this, (long)value);
                            }
                        }
                    }
                }
            }

            return ret;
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
            else
            {
                this.BA(null);
                this.Owner.ThreadBarrier(this.ClearQueue);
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
        protected override void InitializeCachedInterface(IDmxInterface functionalInterface)
        {
            base.InitializeCachedInterface(functionalInterface);
            functionalInterface.DmxDataReceived += this.OnDmxDataReceived;
        }

        /// <summary>
        /// Called when the target functional interface is about to be detached.
        /// </summary>
        /// <param name="functionalInterface">The functional interface to clean up.</param>
        protected override void BeforeTearDownCachedInterface(IDmxInterface functionalInterface)
        {
            base.BeforeTearDownCachedInterface(functionalInterface);
            functionalInterface.DmxDataReceived -= this.OnDmxDataReceived;
        }

        /// <summary>
        /// Locates the functional interface that is connected to by this block, and
        /// registers event handlers on it's events.
        /// </summary>
        private void AttachFunctionalInterface()
        {
            if (this.CachedFunctionalInterface != null)
            {
                this.CachedFunctionalInterface.DmxDataReceived -= this.OnDmxDataReceived;
                this.BA(null);
            }

            // Packets from a previously attached device are discarded, so they never reach the
            // ports after a switch.
            this.Owner.ThreadBarrier(this.ResetQueue);

            if (base.GetInterface()?.LiveDevice != null)
            {
                IFunctionalInterface[] functionalInterfaces = base.FunctionalInterfaceProvider.GetFunctionalInterfaces(base.GetInterface().LiveDevice);
                if (functionalInterfaces != null)
                {
                    for (int i = 0; i < functionalInterfaces.Length; i++)
                    {
                        IDmxInterface functionalInterface = functionalInterfaces[i] as IDmxInterface;
                        if (functionalInterface != null)
                        {
                            functionalInterface.DmxDataReceived += this.OnDmxDataReceived;
                            this.BA(functionalInterface);
                            // Only the first DMX interface found on the device is used.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Triggered when the DMX packet is received.
        /// </summary>
        /// <param name="sender">The object that triggered this event.</param>
        /// <param name="e">Contains event/transitional data.</param>
        private void OnDmxDataReceived(object sender, DmxDataReceivedEventArgs e)
        {
            this.Owner.ThreadBarrier(delegate
            {
                this.queuePacket.Enqueue(e);
                // At most 100 packets are kept. The oldest is dropped when the block falls behind,
                // so the freshest data wins.
                if (this.queuePacket.Count > VKB.PacketQueueSizeMax)
                {
                    this.queuePacket.Dequeue();
                }
            });
            // Scheduled for every packet; RunInternal drains the whole queue, so extra schedules
            // find it empty and return false.
            this.Owner.ScheduleBlock(this);
        }

        private void ClearQueue()
        {
            this.queuePacket.Clear();
        }

        private void ResetQueue()
        {
            this.queuePacket.Clear();
        }
    }
}
