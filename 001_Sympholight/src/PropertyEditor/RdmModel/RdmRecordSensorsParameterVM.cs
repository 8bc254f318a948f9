/*
 * View model for a record-sensors event attribute. It lists the sensors that can record, taken
 * from the topology element's SensorDefinition elements, with an "All Items" entry at index 0
 * first. RecordSensor stores the chosen entry as Value and sends its index to the attribute. Value
 * is a plain field and raises no notification here. The only event handled is the topology
 * element's connection change, which requests a refresh because IsReadOnly depends on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.AttributeDefinitions;
using Torverex.Devices.Rdm.Model.RunTimeModel;

namespace Sympholight.PropertyEditor.RdmModel
{
    public class RdmRecordSensorsParameterVM : Properties.RdmPropertyBase
    {
        private readonly RdmRecordSensorEventAttribute rdmAttribute;
        private ObservableCollection<SensorDefinition> sensorDefinitions;
        private SensorDefinition selectedSensorDefinition;

        public RdmRecordSensorsParameterVM(RdmRecordSensorEventAttribute rdmAttribute)
            : base(null, rdmAttribute)
        {
            if (rdmAttribute == null) throw new ArgumentNullException("rdmAttribute");

            // Must be set before UpdateSensorDefinitions and ParentTopologyElement, which both
            // read through this field.
            this.rdmAttribute = rdmAttribute;

            // The default selection is RecordAll, set before the list exists.
            this.Value = SensorDefinition.RecordAll;

            this.SensorDefinitions = new ObservableCollection<SensorDefinition>();
            UpdateSensorDefinitions();

            this.ParentTopologyElement.PropertyChanged += this.ParentTopologyElement_PropertyChanged;
        }

        public RdmRecordSensorEventAttribute RdmAttribute
        {
            get { return this.rdmAttribute; }
        }

        public ObservableCollection<SensorDefinition> SensorDefinitions
        {
            get { return this.sensorDefinitions; }
            private set { this.sensorDefinitions = value; }
        }

        public RdmElement ParentElement
        {
            get { return this.RdmAttribute.Parent; }
        }

        public RdmTopologyElement ParentTopologyElement
        {
            get { return this.ParentElement.Parent; }
        }

        public override bool IsReadOnly
        {
            get { return this.ParentTopologyElement.IsConnected == false; }
        }

        public override Type ValueType
        {
            get { return typeof (RdmRecordSensorsParameterVM); }
        }

        public RdmValueState ValueState
        {
            get { return this.RdmAttribute.ValueState; }
        }

        /// <summary>
        /// Holds the last entry set here or passed to RecordSensor; the setter accepts null.
        /// </summary>
        public SensorDefinition Value
        {
            get { return this.selectedSensorDefinition; }
            set { this.selectedSensorDefinition = value; }
        }

        /// <summary>
        /// A null argument changes nothing. Otherwise the selection is stored before the index is
        /// sent.
        /// </summary>
        public void RecordSensor(SensorDefinition sensorDefinition)
        {
            if (sensorDefinition != null)
            {
                this.Value = sensorDefinition;
                this.RdmAttribute.RecordSensors(sensorDefinition.Index);
            }
        }

        /// <summary>
        /// Keeps only elements with byte SensorType and SensorIndex attributes whose type has the
        /// RecordEvents bit set. The Description is optional: index 3 with description "Temp" gives
        /// "Item 3: Temp", and without one just "Item 3". A sensor with index 0 gets its own entry
        /// beside RecordAll, and both send 0.
        /// </summary>
        private void UpdateSensorDefinitions()
        {
            var descriptions = new List<SensorDefinition>
                {
                    SensorDefinition.RecordAll,
                };

            foreach (var sensorDefinition in
                this.RdmAttribute.Parent.Parent.GetElementsByPrefix("SensorDefinition"))
            {
                var type = sensorDefinition.GetAttribute("SensorType") as RdmAttribute<byte>;
                var index = sensorDefinition.GetAttribute("SensorIndex") as RdmAttribute<byte>;
                var desc = sensorDefinition.GetAttribute("Description") as RdmAttribute<string>;
                if (type != null &&
                    index != null)
                {
                    if ((type.Value & (byte) RdmSensorType.RecordEvents) != 0)
                    {
                        var strDesc = String.Format("Item {0}", index.Value);
                        if (desc != null && !String.IsNullOrEmpty(desc.Value))
                            strDesc += ": " + desc.Value;
                        descriptions.Add(new SensorDefinition(index.Value, strDesc));
                    }
                }
            }

            this.SensorDefinitions = new ObservableCollection<SensorDefinition>(descriptions);
        }

        /// <summary>
        /// Requests a refresh, with a null target and the read-only flag set, when IsConnected
        /// changes.
        /// </summary>
        private void ParentTopologyElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
                this.RaisePropertyNeedsRefresh( null, true);
        }
    }

    /// <summary>
    /// Immutable sensor index and label. RecordAll uses index 0.
    /// </summary>
    public class SensorDefinition
    {
        public static readonly SensorDefinition RecordAll = new SensorDefinition(0, "All Items");

        private readonly String _desc;
        private readonly byte _index;

        internal SensorDefinition(byte index, string desc)
        {
            this._index = index;
            this._desc = desc;
        }

        public string Description
        {
            get { return this._desc; }
        }

        public byte Index
        {
            get { return this._index; }
        }
    }
}
