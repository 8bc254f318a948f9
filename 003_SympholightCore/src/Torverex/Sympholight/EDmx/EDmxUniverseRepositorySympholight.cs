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
        public TUniverse CreateUniverse(int universe, Guid sympholightUniverse, IPAddress unicastAddress, bool useCredit)
        {
            var created = Create(UniverseType, Guid.NewGuid().ToString());
            created.UniverseId.Value = universe;
            created.SympholightUniverse.Value = sympholightUniverse;
            created.UnicastIp.Value = unicastAddress == null ? 0u : BitConverter.ToUInt32(unicastAddress.GetAddressBytes(), 0);
            created.UseCredit.Value = useCredit;
            if (bulkUpdateDepth == 0)
                IsDirty = true;

            return created;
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
        }

        /// <summary>
        /// The type name the universes of this repository are created with.
        /// </summary>
        protected abstract string UniverseType { get; }
    }
}
