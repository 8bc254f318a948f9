using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
