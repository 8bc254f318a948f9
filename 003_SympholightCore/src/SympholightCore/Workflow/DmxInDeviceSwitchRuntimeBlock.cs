/*
 * Turns received DMX frames into values on DMX data ports. The block binds the first
 * ITorverexDmxRdmInterface of the source device's live device, queues each received frame under
 * the block's lock while keeping the newest 100, and schedules itself. RunInternal drains the
 * queue and, for each dynamic port, copies the byte at its offset from every frame whose port
 * index matches the port's channel. Ports and properties beyond those counted at the end of the
 * constructor are dynamic: dynamic port k pairs with dynamic property 2k as its channel and 2k + 1
 * as its offset.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow
{
    /// <summary>
    /// DMX in.
    /// </summary>
    internal sealed class DmxInDeviceSwitchRuntimeBlock : PhysicalDeviceSwitchRuntimeBlock<IDmxInterface>
    {
        #region Private Fields

        /// <summary>
        /// This count and the property count are taken when construction ends, and any index at or
        /// above them marks the dynamic entries that RunInternal walks.
        /// </summary>
        private readonly int m_staticPortCount;
        private readonly int m_staticPropertyCount;
        /// <summary>
        /// Frames waiting for RunInternal. The queue is touched only inside InvokeRequired, because
        /// the data event and the run both use it.
        /// </summary>
        private readonly Queue<DmxDataReceivedEventArgs> m_updateTasks;

        #endregion Private Fields

        public DmxInDeviceSwitchRuntimeBlock(RuntimeWorkflowModel parent,
                                             INotifyInitialized lifecycle,
                                             IBlockType blockType,
                                             IDevicesManager devicesManager,
                                             FunctionalInterfaceProvider functionalInterfaceProvider,
                                             IFunctionalInterfaceRepository<IDmxInterface> functionalInterfaceRepository,
                                             Guid id,
                                             object tag,
                                             WorkflowScheduleModes scheduleModes,
                                             Guid executionOrderPosition,
                                             Guid originalExecutionOrderPosition)
            : base(parent, lifecycle, blockType, devicesManager, functionalInterfaceProvider, functionalInterfaceRepository, id, tag, scheduleModes, executionOrderPosition, originalExecutionOrderPosition)
        {
            this.m_updateTasks = new Queue<DmxDataReceivedEventArgs>();

            UpdateSource();

            this.m_staticPortCount = Ports.Count;
            this.m_staticPropertyCount = Properties.Count;
        }

        /// <summary>
        /// Returns false if no data has been queued or if the dynamic ports and properties do not match.
        /// </summary>
        protected override bool RunInternal(object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule)
        {
            var success = false;

            waitingForBlocks = null;

            int queued = 0;
            // Snapshot of the queue length, read under the lock.
            InvokeRequired(() =>
            {
                queued = m_updateTasks.Count;
            });

            while (queued > 0)
            {
                DmxDataReceivedEventArgs updateTask = null;
                // A run reports success once it has taken at least one frame.
                success = true;

                // Taking a frame and re-reading the count in one locked step means frames that
                // arrive during the run are handled in the same run.
                InvokeRequired(() =>
                {
                    updateTask = m_updateTasks.Dequeue();
                    queued = m_updateTasks.Count;
                });

                // The layout is checked for every frame. With 2 static ports and 3 static
                // properties, 4 ports need 7 properties, since (4 - 2) * 2 = 7 - 3. On a mismatch
                // the frame just taken is not applied, the remaining frames stay queued and the
                // run returns false.
                if ((Ports.Count - this.m_staticPortCount) * 2 != Properties.Count - this.m_staticPropertyCount)
                {
                    return false;
                }

                for (var i = this.m_staticPortCount; i < Ports.Count; i++)
                {
                    var port = Ports[i] as RuntimeDataPort;
                    // For the second dynamic port (i = static + 1), the channel is property static
                    // + 2 and the offset is property static + 3.
                    var channelProperty = Properties[this.m_staticPropertyCount + ((i - this.m_staticPortCount) * 2)] as RuntimeBlockProperty<long>;
                    var offsetProperty = Properties[this.m_staticPropertyCount + ((i - this.m_staticPortCount) * 2) + 1] as RuntimeBlockProperty<long>;

                    if (port != null && channelProperty != null && offsetProperty != null)
                    {
                        var channel = channelProperty.Value;
                        var offset = offsetProperty.Value;

                        // Channels are 1-based and PortIndex is zero-based, so a frame with
                        // PortIndex 0 feeds ports on channel 1. The offset must lie inside
                        // ValidLength: offset 5 with ValidLength 512 reads Data[5], and a negative
                        // or too large offset leaves the port unchanged.
                        if (channel == updateTask.PortIndex + 1 &&
                            offset >= 0 &&
                            offset < updateTask.ValidLength)
                        {
                            var value = updateTask.Data[(int)offset];

                            // Only ports typed as DmxValue are written; other dynamic ports keep
                            // their values.
                            if (ReferenceEquals(port.DataType, DataTypeDescriptors.DmxValue))
                            {
                                var valuePort = (RuntimeDataPort<long>)port;
                                valuePort.SetValueFromOwner(this, value);
                            }
                        }
                    }
                }
            }

            // False when the queue was empty at the start of the run.
            return success;
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            UpdateSource();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                UpdateSource();
            }
            else
            {
                // Unlike the valid case, an invalid target drops the interface and the queued
                // frames without searching for a new interface.
                if (Interface != null)
                {
                    Interface.DmxDataReceived -= OnDmxDataReceived;
                }

                SetInterface(null);
                InvokeRequired(this.ClearQueue);
            }
        }

        protected override void OnLiveDeviceChanged(ILiveDevice previousDevice, ILiveDevice device)
        {
            base.OnLiveDeviceChanged(previousDevice, device);

            UpdateSource();
        }

        protected override void OnInterfaceAdded(IDmxInterface targetInterface)
        {
            base.OnInterfaceAdded(targetInterface);

            // The base handler has already stored the interface, so only the data event is hooked
            // here.
            targetInterface.DmxDataReceived += OnDmxDataReceived;
        }

        protected override void OnInterfaceRemoved(IDmxInterface targetInterface)
        {
            base.OnInterfaceRemoved(targetInterface);

            targetInterface.DmxDataReceived -= OnDmxDataReceived;
        }

        /// <summary>
        /// Drops any previous interface and queued frames, then binds the first
        /// ITorverexDmxRdmInterface of the live device, if one exists.
        /// </summary>
        private void UpdateSource()
        {
            if (Interface != null)
            {
                Interface.DmxDataReceived -= OnDmxDataReceived;
                SetInterface(null);
            }

            // The queue is cleared even when nothing was bound, so frames queued from an earlier
            // binding are discarded before a new search.
            InvokeRequired(ClearQueue);

            if (SourceDevice?.LiveDevice != null)
            {
                var interfaces = this.m_functionalInterfaceProvider.GetFunctionalInterfaces(SourceDevice.LiveDevice);
                if (interfaces != null)
                {
                    for (var i = 0; i < interfaces.Length; i++)
                    {
                        // The search requires the narrower ITorverexDmxRdmInterface, while the
                        // repository path through OnInterfaceAdded accepts any IDmxInterface.
                        if (interfaces[i] is ITorverexDmxRdmInterface targetInterface)
                        {
                            targetInterface.DmxDataReceived += OnDmxDataReceived;
                            SetInterface(targetInterface);
                            break;
                        }
                    }
                }
            }
        }

        private void OnDmxDataReceived(object sender, DmxDataReceivedEventArgs e)
        {
            // Handling the DmxDataReceived just queues up the event
            InvokeRequired(() =>
            {
                m_updateTasks.Enqueue(e);

                // Trimming after each enqueue keeps at most 100 frames, so the 101st arrival drops
                // the oldest frame.
                if (m_updateTasks.Count > 100)
                {
                    m_updateTasks.Dequeue();
                }
            });

            // Then somehow the schedule must be prompted to handle port updates.
            Owner.ScheduleBlock(this);
        }

        private void ClearQueue()
        {
            // Callers run this through InvokeRequired, so it holds the same lock as the other
            // queue accesses.
            m_updateTasks.Clear();
        }
    }
}
