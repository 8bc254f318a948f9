/*
 * Combines a sensor's current reading with the unit, prefix and normal range from the sensor's
 * description element into one property node. The constructor resolves five typed attributes,
 * throwing ArgumentNullException when any is missing or has another type. It then subscribes to
 * attribute changes through the value attribute's runtime model. The getters read straight from
 * the attributes, so IsOutOfRange uses the current model values. A model-side change to any of the
 * five raises a refresh with the changed attribute as target.
 */
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using System;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public class RdmSensorValueProperty : RdmPropertyBase
    {
        /// <summary>
        /// The node has no parent. The base receives the sensor value attribute as its target
        /// before any check runs.
        /// </summary>
        public RdmSensorValueProperty(
            RdmElement sensorValueElement,
            RdmElement sensorDescriptionElement) : base(null, sensorValueElement.GetAttribute(RdmParameterId.SensorValue ))
        {

            // The as cast gives null both when the attribute is absent and when it is not a short
            // attribute, so a wrong type is reported as missing.
            this.SensorValueAttribute = sensorValueElement.GetAttribute(RdmParameterId.SensorValue) as RdmAttribute<short>;
            if (SensorValueAttribute == null)
            {
                throw new ArgumentNullException("sensorValueElement", "attribute is not connected with sensor value attribute");
            }

            // Description attributes are looked up by name strings, while the value attribute is
            // looked up by parameter id.
            this.SensorUnitAttribute = sensorDescriptionElement.GetAttribute("SensorUnit") as RdmAttribute<RdmSensorUnit>;
            if (SensorUnitAttribute == null)
            {
                throw new ArgumentNullException("sensorDescriptionElement", "attribute is not connected with units attribute");
            }


            this.SensorPrefixAttribute = sensorDescriptionElement.GetAttribute("SensorPrefix") as RdmAttribute<RdmSensorPrefix>;
            if (SensorPrefixAttribute == null)
            {
                throw new ArgumentNullException("sensorDescriptionElement", "attribute is not connected with prefix attribute");
            }

            this.SensorNormalMinAttribute = sensorDescriptionElement.GetAttribute("SensorNormalValueMin") as RdmAttribute<short>;
            if (SensorNormalMinAttribute == null)
            {
                throw new ArgumentNullException("sensorDescriptionElement", "attribute is not connected with normal minimum value attribute");
            }

            this.SensorNormalMaxAttribute = sensorDescriptionElement.GetAttribute("SensorNormalValueMax") as RdmAttribute<short>;
            if (SensorNormalMaxAttribute == null)
            {
                throw new ArgumentNullException("sensorDescriptionElement", "attribute is not connected with normal maximum value attribute");
            }

            // Only the value attribute's runtime model is subscribed. Changes to description
            // attributes arrive here only when that same model raises them.
            this.SensorValueAttribute.RdmRunTimeModel.RdmAttributeChanged += OnRdmAttributeChanged;
        }



        public RdmAttribute<short> SensorValueAttribute { get; }

        public RdmAttribute<RdmSensorUnit> SensorUnitAttribute { get; }

        public RdmAttribute<RdmSensorPrefix> SensorPrefixAttribute { get; }

        public RdmAttribute<short> SensorNormalMaxAttribute { get; }

        public RdmAttribute<short> SensorNormalMinAttribute { get; }


        public Int16 NormalMinimumValue { get { return this.SensorNormalMinAttribute.Value; } }

        public Int16 NormalMaximumValue { get { return this.SensorNormalMaxAttribute.Value; } }

        public Int16 CurrentValue { get { return this.SensorValueAttribute.Value; } }

        public RdmSensorPrefix Prefix { get { return this.SensorPrefixAttribute.Value; } }

        public RdmSensorUnit Unit { get { return SensorUnitAttribute.Value; } }

        /// <summary>
        /// The bounds are inclusive. With a minimum of -10 and a maximum of 50, the value 50 is in
        /// range while 51 and -11 are not. If the minimum exceeds the maximum, say 10 and 5, every
        /// value is out of range: 7 is above 5, and 3 is below 10.
        /// </summary>
        public bool IsOutOfRange
        {
            get
            {
                if (CurrentValue < this.NormalMinimumValue)
                {
                    return true;
                }
                if (CurrentValue > this.NormalMaximumValue)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reports this class itself as the value type, since the node is its own value.
        /// </summary>
        public override Type ValueType => typeof(RdmSensorValueProperty);

        private void OnRdmAttributeChanged(object sender, Torverex.Devices.Rdm.Model.RdmModelAttributeChangedEventArgs e)
        {
            if (e.EventType == Torverex.Devices.Rdm.Model.RdmModelEventType.Changed
                && e.FromInternal)
            {
                // Reference comparison decides which attribute changed; changes to other
                // attributes are ignored.
                if (this.SensorValueAttribute == e.ModelElement
                    || this.SensorUnitAttribute == e.ModelElement
                    || this.SensorPrefixAttribute == e.ModelElement
                    || this.SensorNormalMinAttribute == e.ModelElement
                    || this.SensorNormalMaxAttribute == e.ModelElement)
                {

                    // The changed attribute is passed as the target, and the true flag makes
                    // listeners re-announce IsReadOnly.
                    RaisePropertyNeedsRefresh(e.ModelElement, true);
                }
            }
        }
    }
}
