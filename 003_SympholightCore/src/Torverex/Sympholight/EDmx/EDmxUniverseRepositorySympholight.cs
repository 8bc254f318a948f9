using System;
using System.Collections.Generic;
using System.Net;
using Torverex.DistributedData;
using Torverex.Fundamentals;
using Torverex.Scripting.Compatibility;

namespace Torverex.Sympholight.EDmx
{
    /// <summary>
    /// The network DMX universes of the show: a distributed repository that is also an editable
    /// model of the show.
    /// </summary>
    public abstract class EDmxUniverseRepositorySympholight<TUniverse> : DistributedRepository<TUniverse>, IEditableModel
        where TUniverse : EDmxUniverseSympholight
    {
        private int bulkUpdateDepth;
        private bool isDirty;
        private long lastChange;

        protected EDmxUniverseRepositorySympholight(InstanceRepositoryPool instanceRepositoryPool, string name, int version)
            : base(instanceRepositoryPool, name, null, false, version)
        {
        }

        public event EventHandler IsDirtyChanged;

        /// <summary>
        /// A universe was created or deleted.
        /// </summary>
        public event EventHandler UniverseListChanged;

        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (value)
                    LastChange = HighResolutionCounter.Microseconds;

                if (isDirty == value)
                    return;

                isDirty = value;
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public long LastChange
        {
            get => lastChange;
            set
            {
                lastChange = value;
                EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
            }
        }

        public bool ModifiedDuringLoad { get; set; }

        /// <summary>
        /// Starts a batch of changes; the model counts as changed once, at the last EndBulkUpdate.
        /// </summary>
        public void StartBulkUpdate()
        {
            bulkUpdateDepth++;
        }

        public void EndBulkUpdate()
        {
            if (bulkUpdateDepth > 0 && --bulkUpdateDepth == 0)
                IsDirty = true;
        }

        /// <summary>
        /// Maps network universe <paramref name="universe"/> to the show's DMX universe
        /// <paramref name="sympholightUniverse"/>; a null <paramref name="unicastAddress"/> sends to
        /// all.
        /// </summary>
        public TUniverse CreateUniverse(int universe, Guid sympholightUniverse = default(Guid), IPAddress unicastAddress = null, bool autoMapable = false)
        {
            var created = Create(UniverseType, Guid.NewGuid().ToString());
            created.UniverseId.Value = universe;
            created.SympholightUniverse.Value = sympholightUniverse;
            created.UnicastIp.Value = unicastAddress == null ? 0u : BitConverter.ToUInt32(unicastAddress.GetAddressBytes(), 0);
            created.UseCredit.Value = autoMapable;
            if (bulkUpdateDepth == 0)
                IsDirty = true;

            UniverseListChanged?.Invoke(this, EventArgs.Empty);
            return created;
        }

        /// <summary>
        /// Deletes the universe of that identifier; false for an unknown one.
        /// </summary>
        public bool DeleteUniverse(string identifier)
        {
            if (!Delete(identifier))
                return false;

            if (bulkUpdateDepth == 0)
                IsDirty = true;

            UniverseListChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The lowest network universe number no universe of the repository uses.
        /// </summary>
        public int GetNextFreeUniverseNumber()
        {
            var used = new HashSet<int>();
            foreach (var universe in Objects)
                used.Add(universe.UniverseId.Value);

            var number = FirstUniverseNumber;
            while (used.Contains(number))
                number++;
            return number;
        }

        public void Reset()
        {
            Clear();
            IsDirty = false;
        }

        public void Clear()
        {
            var universes = new List<TUniverse>(Objects);
            foreach (var universe in universes)
                Delete(universe.Identifier);

            if (universes.Count > 0)
                UniverseListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The type name the universes of this repository are created with.
        /// </summary>
        protected abstract string UniverseType { get; }

        /// <summary>
        /// The lowest valid network universe number.
        /// </summary>
        protected virtual int FirstUniverseNumber => 0;
    }
}
