using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Fundamentals;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Rdm.Model.DesignTimeModel
{
    /// <summary>
    /// The RDM settings of the show: the RDM devices with the priorities chosen for them.
    /// </summary>
    [SingletonService(typeof(RdmDesignTimeModel))]
    public sealed class RdmDesignTimeModel : IEditableModel
    {
        private readonly List<RdmDesignTimeDevice> devices = new List<RdmDesignTimeDevice>();
        private bool isDirty;
        private long lastChange;

        public RdmDesignTimeModel()
        {
            Devices = new ReadOnlyCollection<RdmDesignTimeDevice>(devices);
        }

        public event EventHandler IsDirtyChanged;

        public ReadOnlyCollection<RdmDesignTimeDevice> Devices { get; }

        /// <summary>
        /// The parameters the program reads (all but those of discovery), by the identifier of
        /// their element in the run-time model ("DmxStartAddress.1"); the show stores a priority
        /// only where it differs from the one here.
        /// </summary>
        public IReadOnlyDictionary<string, RdmParameterDefinition> LookupTable { get; } = System.Enum.GetValues(typeof(RdmParameterId)).Cast<RdmParameterId>()
            .Where(parameterId => parameterId != RdmParameterId.DiscUniqueBranch && parameterId != RdmParameterId.DiscMute && parameterId != RdmParameterId.DiscUnMute)
            .ToDictionary(RdmElement.GetIdentifier, parameterId => new RdmParameterDefinition(parameterId, RdmParameterPriority.Default));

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
        /// Replaces the devices of the model.
        /// </summary>
        public void SetDesignTimeDevices(IEnumerable<RdmDesignTimeDevice> designTimeDevices)
        {
            devices.Clear();
            devices.AddRange(designTimeDevices);
            IsDirty = true;
        }

        public void Reset()
        {
            Clear();
            IsDirty = false;
        }

        public void Clear()
        {
            devices.Clear();
        }
    }
}
