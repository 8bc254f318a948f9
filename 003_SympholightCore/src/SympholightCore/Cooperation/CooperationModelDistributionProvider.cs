/*
 * Tracks which cooperation instance ids this instance knows of, and shares that set with peers
 * over ENet. When a device-info message arrives from a cooperation object on the current show save
 * id, one known-instances request goes to that peer for each instance id. A peer answers with its
 * full sorted list. The answer is merged in, may cause a sync request, and raises
 * DistributedInstanceUidsChanged. Removals and replacements in the enterprise model drop the old
 * devices' hardware ids. The sorted list starts with only the local id, Reset restores that state,
 * and its lock also covers the pinged list in Reset and Dispose.
 */
using System;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation
{
    internal class CooperationModelDistributionProvider : DisposableBase, IDisposable
    {
        private readonly CooperationManager cooperationManager;
        private readonly Guid localInstanceUid;
        /// <summary>
        /// Key and value are the same Guid, so Values come out in Guid sort order. Peers receive
        /// that order, and InstancesIdentical compares by position in it.
        /// </summary>
        private readonly System.Collections.Generic.SortedList<Guid, Guid> instanceUids;
        /// <summary>
        /// Instance ids that have already been sent a known-instances request. Only Reset and
        /// Dispose clear it, so each instance is asked once until then.
        /// </summary>
        private readonly System.Collections.Generic.List<Guid> pinged;
        private bool isDisposed;

        public CooperationModelDistributionProvider(CooperationManager cooperationManager)
        {
            if (cooperationManager == null)
            {
                throw new ArgumentNullException(nameof(cooperationManager));
            }

            this.cooperationManager = cooperationManager;
            this.localInstanceUid = cooperationManager.InstanceUid;
            // The local id is seeded so that it goes out to peers in responses.
            // GetDistributedInstanceUids filters it out again for local callers.
            this.instanceUids = new System.Collections.Generic.SortedList<Guid, Guid>() { { this.localInstanceUid, this.localInstanceUid } };
            this.pinged = new System.Collections.Generic.List<Guid>();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// The flag stops a second run. With disposing false, only the flag is set and the
        /// collections are left as they are.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    lock (this.instanceUids)
                    {
                        this.instanceUids.Clear();
                        this.pinged.Clear();
                    }
                }

                this.isDisposed = true;
            }
        }

        /// <summary>
        /// Each read builds a new array without the local id, so callers get a snapshot rather than
        /// a live view.
        /// </summary>
        internal ReadOnlyArray<Guid> DistributedInstanceUids => this.GetDistributedInstanceUids();
        internal event EventHandler<ListChangedEventArgs<Guid>> DistributedInstanceUidsChanged;

        /// <summary>
        /// Entry point for incoming ENet messages. Message types other than these three are
        /// ignored.
        /// </summary>
        public void OnENetMessageReceived(LiveENet2InterfaceSympholight sender, IENet2Message arguments)
        {
            if (arguments is ENetDeviceInfoSympholight message1)
            {
                this.OnENetDeviceInfoSympholightReceived(sender, message1);
            }
            else if (arguments is ENetSympholightKnownInstancesRequest)
            {
                this.OnENetSympholightKnownInstancesRequestReceived(sender);
            }
            else if (arguments is ENetSympholightKnownInstancesResponse message2)
            {
                this.OnENetSympholightKnownInstancesResponseReceived(message2, sender);
            }
        }

        /// <summary>
        /// Only Remove and Replace are handled, so Add and other actions leave the known ids
        /// unchanged. Each old item that has a cooperation device gets its own single-item Remove
        /// event, raised even when its id was not in the list.
        /// </summary>
        public void OnEnterpriseModelListChanged(object sender, ListChangedEventArgs<ManagedCooperationDevice> e)
        {
            switch (e.Action)
            {
                case ListAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ManagedCooperationDevice item in e.OldItems)
                        {
                            if (item.CooperationDevice != null)
                            {
                                // On replace, the old items' hardware ids are removed and
                                // announced as removals, just as they are for a remove.
                                this.RemoveDistributerdInstanceUid(item.CooperationDevice.HardwareId);
                                this.OnDistributedInstanceUidsChanged(new ListChangedEventArgs<Guid>(new System.Collections.Generic.List<Guid>() { item.CooperationDevice.HardwareId }, null, ListAction.Remove));
                            }
                        }
                    }
                    break;
                case ListAction.Replace:
                    if (e.OldItems != null)
                    {
                        foreach (ManagedCooperationDevice item in e.OldItems)
                        {
                            if (item.CooperationDevice != null)
                            {
                                this.RemoveDistributerdInstanceUid(item.CooperationDevice.HardwareId);
                                this.OnDistributedInstanceUidsChanged(new ListChangedEventArgs<Guid>(new System.Collections.Generic.List<Guid>() { item.CooperationDevice.HardwareId }, null, ListAction.Remove));
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns to the constructed state: only the local id is known, and every instance may be
        /// pinged again.
        /// </summary>
        public void Reset()
        {
            lock (this.instanceUids)
            {
                this.instanceUids.Clear();
                this.pinged.Clear();
                this.instanceUids.Add(this.localInstanceUid, this.localInstanceUid);
            }
        }

        /// <summary>
        /// The local id counts as contained, because it is seeded into the list.
        /// </summary>
        internal virtual bool ContainsDistributedInstanceUid(Guid hardwareId)
        {
            lock (this.instanceUids)
            {
                return this.instanceUids.ContainsKey(hardwareId);
            }
        }

        /// <summary>
        /// A missing id is ignored. No change event is raised here; OnEnterpriseModelListChanged
        /// raises its own after calling this.
        /// </summary>
        internal void RemoveDistributerdInstanceUid(Guid hardwareId)
        {
            lock (this.instanceUids)
            {
                if (this.instanceUids.ContainsKey(hardwareId))
                {
                    this.instanceUids.Remove(hardwareId);
                }
            }
        }

        private ReadOnlyArray<Guid> GetDistributedInstanceUids()
        {
            // Values are in Guid order, so the snapshot keeps that order minus the local id. For
            // {A, B, C} with local id B, the result is [A, C].
            var knownInstances = new System.Collections.Generic.List<Guid>(this.instanceUids.Values);
            knownInstances.Remove(this.localInstanceUid);
            return new ReadOnlyArray<Guid>(knownInstances.ToArray());
        }


        private void SendCooperationDeviceInfoRequest(LiveENet2InterfaceSympholight remoteDevice)
        {
            // The request names this instance as sender and the remote as target. If the device is
            // not a RemoteENet2Device, nothing is sent and no error is raised.
            ENetSympholightKnownInstancesRequest message = ENet2MessageCreator.CreateENetSympholightKnownInstancesRequest(this.localInstanceUid, remoteDevice.Identifier);
            (remoteDevice.Device as RemoteENet2Device)?.SendMessage(message, null);
        }

        private void OnENetDeviceInfoSympholightReceived(LiveENet2InterfaceSympholight sender, ENetDeviceInfoSympholight arguments)
        {
            // Only cooperation objects on the current show save id count; device info from
            // anything else is ignored.
            if (this.cooperationManager.IsCoopObjectWithCurrentShowSaveId(sender, arguments))
            {
                // Repeated device-info broadcasts from one instance cause a single request until
                // Reset.
                if (!this.pinged.Contains(arguments.InstanceId))
                {
                    this.pinged.Add(arguments.InstanceId);

                    this.SendCooperationDeviceInfoRequest(sender);
                }
            }
        }

        private void OnENetSympholightKnownInstancesResponseReceived(ENetSympholightKnownInstancesResponse message, LiveENet2InterfaceSympholight senderDevice)
        {
            // Unknown ids are merged before the size checks, so the comparisons below use the list
            // size after the merge.
            Guid[] newInstanceUids = this.GetArrayOfUnknownGuids(message.Instances);
            this.AddDistributedInstanceUids(newInstanceUids);
            // New device connected
            if (message.Instances.Length > this.instanceUids.Count)
            {
                this.SendCooperationSyncRequest(senderDevice);
            }
            // Possible swap of instance UIDs
            else if (message.Instances.Length >= this.instanceUids.Count)
            {
                // Equal sizes with different content or order are settled by hash codes: a sync
                // request is sent only when the hash of our first sorted id is lower than the hash
                // of the peer's first id. Example: we hold {A, B} and the peer sends [A, B].
                // Nothing is new, 2 is not greater than 2, and the lists are identical, so no
                // request is sent. If instead we hold {A, C} and the peer sends [A, B], we end
                // with {A, B, C}, and 2 is below 3.
                if (!this.InstancesIdentical(message.Instances) && this.instanceUids.Count > 0)
                {

                    if (this.instanceUids.Values[0].GetHashCode() < message.Instances[0].GetHashCode())
                    {
                        // Send sync request to swap instance UIDs
                        this.SendCooperationSyncRequest(senderDevice);
                    }
                }
            }

            // Raised after every response. The added list is empty when the peer knew nothing new.
            this.OnDistributedInstanceUidsChanged(new ListChangedEventArgs<Guid>(null, newInstanceUids, ListAction.Add));
        }
        /// <summary>
        /// The sync request carries the next time-transaction number and the current microsecond
        /// counter value. As with the other sends, it is dropped silently when the device is not a
        /// RemoteENet2Device.
        /// </summary>
        private void SendCooperationSyncRequest(LiveENet2InterfaceSympholight senderDevice)
        {
            ENetSympholightSyncRequest message = ENet2MessageCreator.CreateENetSympholightSyncRequest
            (
                this.cooperationManager.InstanceUid,
                senderDevice.Identifier,
                this.cooperationManager.TimeSynchronization.TimeTransactionNumberProvider.Next(),
                HighResolutionCounter.MicrosValue
            );
            (senderDevice.Device as RemoteENet2Device)?.SendMessage(message, null);
        }
        /// <summary>
        /// Replies with the complete list, local id included, in Guid sort order.
        /// </summary>
        private void OnENetSympholightKnownInstancesRequestReceived(LiveENet2InterfaceSympholight senderDevice)
        {
            ENetSympholightKnownInstancesResponse message = ENet2MessageCreator.CreateENetSympholightKnownInstancesResponse
            (
                this.localInstanceUid,
                senderDevice.Identifier,
                this.GetInstanceUidsAsArray()
            );

            (senderDevice.Device as RemoteENet2Device)?.SendMessage(message, null);
        }

        private Guid[] GetInstanceUidsAsArray()
        {
            var knownInstances = new Guid[this.instanceUids.Count];
            for (var iterator = 0; iterator < this.instanceUids.Values.Count; iterator++)
            {
                knownInstances[iterator] = this.instanceUids.Values[iterator];
            }
            return knownInstances;
        }

        /// <summary>
        /// Returns the entries of the given array that are not yet known. List.Remove drops only
        /// the first match, so each known id removes one copy. For example, [A, B, C] against known
        /// {A, C} gives [B].
        /// </summary>
        private Guid[] GetArrayOfUnknownGuids(Guid[] knownUidsArray)
        {
            var unknownInstances = new System.Collections.Generic.List<Guid>(knownUidsArray);
            for (var iterator = 0; iterator < this.instanceUids.Values.Count; iterator++)
            {
                unknownInstances.Remove(this.instanceUids.Values[iterator]);
            }

            return unknownInstances.ToArray();
        }

        /// <summary>
        /// Locks per id rather than around the whole loop. SortedList.Add throws ArgumentException
        /// for a key that is already present, so the ids passed in come filtered by
        /// GetArrayOfUnknownGuids.
        /// </summary>
        private void AddDistributedInstanceUids(Guid[] addedDevices)
        {
            for (var iterator = 0; iterator < addedDevices.Length; iterator++)
            {
                Guid instanceUid = addedDevices[iterator];
                lock (this.instanceUids)
                {
                    this.instanceUids.Add(instanceUid, instanceUid);
                }
            }
        }

        /// <summary>
        /// Returns false for different sizes or an empty list. Otherwise it compares position by
        /// position, so the same ids in a different order count as different.
        /// </summary>
        private bool InstancesIdentical(Guid[] knownInstanceUidsArray)
        {
            if (this.instanceUids.Count != knownInstanceUidsArray.Length || this.instanceUids.Count == 0)
            {
                return false;
            }
            for (var iterator = 0; iterator < knownInstanceUidsArray.Length; iterator++)
            {
                if (this.instanceUids.Values[iterator] != knownInstanceUidsArray[iterator])
                {
                    return false;
                }
            }
            return true;
        }

        private void OnDistributedInstanceUidsChanged(ListChangedEventArgs<Guid> e)
        {
            this.DistributedInstanceUidsChanged?.Invoke(this, e);
        }
    }
}
