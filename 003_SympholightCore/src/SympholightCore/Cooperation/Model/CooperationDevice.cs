/*
 * Represents one device of the cooperation model: a fixed Guid, the hardware id it is bound to, a
 * name, a priority index and a set of affinities keyed by identifier. Setting a non-empty hardware
 * id raises DeviceConnectedFirst before the stored id changes and DeviceConnected after it. For
 * the device that is this instance itself, reading PriorityIndex pulls the local performance index
 * from the manager and may raise PriorityIndexChanged. Each method that reads or changes the
 * affinity dictionary takes lockObject. The Affinities property hands out a read-only view over
 * that same dictionary.
 */
using System;
using A;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Cooperation.Management;

namespace SympholightCore.Cooperation.Model
{
    public sealed class CooperationDevice
    {
        /// <summary>
        /// May be null, as when the persistence reader creates devices. PriorityIndex then skips
        /// its refresh, and GetDeviceNames needs SetManager to have been called first.
        /// </summary>
        private CooperationManager manager;

        private uint priorityIndex;
        private Guid hardwareId;
        private readonly Guid guid;
        private string name;
        private readonly bool isSelf;
        private readonly CooperationModel cooperationModel;
        /// <summary>
        /// Each entry is keyed by the affinity's GetIdentifier() at the time it was added.
        /// ReplaceAffinity moves an entry to a new key.
        /// </summary>
        private readonly Dictionary<string, CooperationAffinity> affinities = new Dictionary<string, CooperationAffinity>();
        /// <summary>
        /// Wraps the dictionary rather than copying it, so callers see later additions and
        /// removals.
        /// </summary>
        private readonly ReadOnlyDictionary<string, CooperationAffinity> affinitiesReadOnly;
        private readonly object lockObject = new object();

        internal CooperationDevice(CooperationModel model, Guid guid, CooperationManager manager, bool isSelf = false)
        {
            this.manager = manager;
            this.cooperationModel = model;
            this.guid = guid;
            this.isSelf = isSelf;
            // This goes through the setter. For other devices, Guid.Empty equals the default and
            // nothing happens. For self, the connect events fire with no subscribers, since none
            // can attach during construction.
            this.HardwareId = !isSelf ? Guid.Empty : model.InstanceUid;
            this.affinitiesReadOnly = new ReadOnlyDictionary<string, CooperationAffinity>(this.affinities);
        }

        public Guid Guid => this.guid;

        public Guid HardwareId
        {
            get => this.hardwareId;
            set
            {
                // Assigning the current value does nothing. Clearing to Guid.Empty changes the id
                // silently, with no event.
                if (this.hardwareId != value)
                {
                    if (value != Guid.Empty)
                    {
                        // Raised while HardwareId still returns the old value, so handlers can see
                        // what the device was bound to. DeviceConnected then sees the new value.
                        this.OnDeviceConnectedFirst(new ValueEventArgs<CooperationDevice>(this));
                        this.hardwareId = value;
                        this.OnDeviceConnected(new ValueEventArgs<CooperationDevice>(this));
                    }
                    else
                    {
                        this.hardwareId = value;
                    }
                }
            }
        }

        public string Name
        {
            get => this.name;
            set => this.name = value;
        }


        internal bool IsSelf => this.isSelf;
        internal uint PriorityIndex
        {
            get
            {
                // For self, each read refreshes the value from the ENet manager through the
                // setter, so a plain read can raise PriorityIndexChanged. Without a manager, the
                // last stored value is returned.
                if (this.IsSelf && this.manager != null)
                {
                    this.PriorityIndex = this.manager.ENetManager.GetLocalPerformanceIndex();
                }
                return this.priorityIndex;
            }
            set
            {
                // Only a real change raises PriorityIndexChanged.
                if (value != this.priorityIndex)
                {
                    this.priorityIndex = value;
                    this.OnPriorityIndexChanged(new ValueEventArgs<uint>(this.priorityIndex));
                }
            }
        }

        internal CooperationModel CooperationModel => this.cooperationModel;

        internal ReadOnlyDictionary<string, CooperationAffinity> Affinities => this.affinitiesReadOnly;
        internal event EventHandler<ValueEventArgs<CooperationDevice>> DeviceConnected;
        internal event EventHandler<ValueEventArgs<CooperationDevice>> DeviceConnectedFirst;
        internal event EventHandler<ValueEventArgs<uint>> PriorityIndexChanged;

        /// <summary>
        /// Assigns priorities by position, in the order the dictionary enumerates its values,
        /// covering feature and device affinities alike. A null list, or one whose count differs
        /// from the number of affinities, is ignored without error. For example, three affinities
        /// and a two-item list leave all three unchanged.
        /// </summary>
        public void SetAffinities(List<uint> priorities)
        {
            lock (this.lockObject)
            {
                if (priorities != null && priorities.Count == this.affinities.Values.Count)
                {
                    int iterator = 0;

                    foreach (CooperationAffinity affinity in this.affinities.Values)
                    {
                        affinity.Priority = priorities[iterator];
                        iterator++;
                    }
                }
            }
        }

        internal void SetManager(CooperationManager manager)
        {
            this.manager = manager;
        }
        /// <summary>
        /// Covers feature affinities only. The result lines up by position with GetIdentifiers,
        /// which filters and enumerates the same way, as long as the dictionary does not change
        /// between the two calls.
        /// </summary>
        internal List<object> GetPriorities()
        {
            lock (this.lockObject)
            {
                List<object> priorities = new List<object>();
                foreach (CooperationAffinity affinity in this.affinities.Values)
                {
                    if (affinity is FeatureAffinity)
                    {
                        priorities.Add(affinity.Priority);
                    }
                }

                return priorities;
            }
        }

        internal List<object> GetIdentifiers()
        {
            lock (this.lockObject)
            {
                List<object> identifiers = new List<object>();
                foreach (CooperationAffinity affinity in this.affinities.Values)
                {
                    if (affinity is FeatureAffinity)
                    {
                        identifiers.Add(affinity.GetIdentifier());
                    }
                }

                return identifiers;
            }
        }

        /// <summary>
        /// Covers device affinities only, lined up by position with GetDeviceNames.
        /// </summary>
        internal List<object> GetDevicePriorities()
        {
            lock (this.lockObject)
            {
                List<object> priorities = new List<object>();
                foreach (CooperationAffinity affinity in this.affinities.Values)
                {
                    if (affinity is DeviceAffinity)
                    {
                        priorities.Add(affinity.Priority);
                    }
                }

                return priorities;
            }
        }

        internal List<object> GetDeviceNames()
        {
            lock (this.lockObject)
            {
                List<object> identifiers = new List<object>();
                foreach (CooperationAffinity affinity in this.affinities.Values)
                {
                    if (affinity is DeviceAffinity)
                    {
                        // Device-affinity identifiers are parsed as Guids, so a non-Guid
                        // identifier throws FormatException. An id with no device in the system
                        // model gives a null name, which keeps positions aligned with
                        // GetDevicePriorities.
                        identifiers.Add(this.manager.SystemModel.GetDevice(Guid.Parse(affinity.GetIdentifier()))?.Name);
                    }
                }

                return identifiers;
            }
        }

        /// <summary>
        /// Moves an affinity to a new key: the entry is removed, its identifier replaced, and it is
        /// added back under the new key even when ReplaceIdentifier returns false; that result is
        /// returned. A missing old identifier, or a new one already present (including old equal to
        /// new), returns false with no change.
        /// </summary>
        internal bool ReplaceAffinity(string oldIdentifier, string newIdentifier)
        {
            lock (this.lockObject)
            {
                if (this.affinities.TryGetValue(oldIdentifier, out CooperationAffinity affinity))
                {
                    if (!this.affinities.ContainsKey(newIdentifier))
                    {
                        this.affinities.Remove(oldIdentifier);
                        bool ret = affinity.ReplaceIdentifier(newIdentifier);
                        this.affinities.Add(newIdentifier, affinity);
                        return ret;
                    }
                    else
                    {
                        return false; // Cannot replace because new identifier already exists
                    }                    
                }

                return false;
            }
        }

        /// <summary>
        /// Null, or an identifier already in use, returns false and keeps the existing entry.
        /// </summary>
        internal bool AddAffinity(CooperationAffinity affinity)
        {
            lock (this.lockObject)
            {
                if (affinity != null && !this.affinities.ContainsKey(affinity.GetIdentifier()))
                {
                    this.affinities.Add(affinity.GetIdentifier(), affinity);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Duplicates, within the list or against existing entries, are skipped silently, so the
        /// first affinity with a given identifier wins.
        /// </summary>
        internal void AddAffinities(List<CooperationAffinity> affinities)
        {
            lock (this.lockObject)
            {
                if (affinities.Count > 0 && this.affinities != null)
                {
                    for (int iterator = 0; iterator < affinities.Count; iterator++)
                    {
                        if (!this.affinities.ContainsKey(affinities[iterator].GetIdentifier()))
                        {
                            this.affinities.Add(affinities[iterator].GetIdentifier(), affinities[iterator]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by identifier only, so it removes whatever entry holds that key, even a
        /// different affinity instance.
        /// </summary>
        internal bool RemoveAffinity(CooperationAffinity affinity)
        {
            lock (this.lockObject)
            {
                if (affinity != null && this.affinities.ContainsKey(affinity.GetIdentifier()))
                {
                    this.affinities.Remove(affinity.GetIdentifier());
                    return true;
                }

                return false;
            }
        }

        internal bool RemoveAffinity(string identifier)
        {
            lock (this.lockObject)
            {
                if (this.affinities.ContainsKey(identifier))
                {
                    this.affinities.Remove(identifier);
                    return true;
                }

                return false;
            }
        }

        internal bool GetAffinity(string identifier, out CooperationAffinity affinity)
        {
            lock (this.lockObject)
            {
                // On a miss, TryGetValue leaves affinity at its default.
                if (this.affinities.TryGetValue(identifier, out affinity))
                {
                    return true;
                }

                return false;
            }
        }

        internal bool ContainsAffinity(string identifier)
        {
            lock (this.lockObject)
            {
                return this.affinities.ContainsKey(identifier);
            }
        }

        private void OnPriorityIndexChanged(ValueEventArgs<uint> e)
        {
            this.PriorityIndexChanged?.Invoke(this, e);
        }

        private void OnDeviceConnected(ValueEventArgs<CooperationDevice> e)
        {
            this.DeviceConnected?.Invoke(this, e);
        }

        private void OnDeviceConnectedFirst(ValueEventArgs<CooperationDevice> e)
        {
            this.DeviceConnectedFirst?.Invoke(this, e);
        }
    }
}
