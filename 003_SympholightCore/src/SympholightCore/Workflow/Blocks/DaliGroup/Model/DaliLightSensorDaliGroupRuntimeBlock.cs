/*
 * Turns DALI light sensor readings for the block's target into output port values and a reading
 * event. Signals arrive through the OSM and standard handlers, and their value, raw range, event
 * value and resolution are cached. HandleLightSensorValue(bool) then writes the resolution, value,
 * minimum and maximum ports according to the selected value type: Percent, Absolute or Lux. Lux
 * output uses the targeted sensor device's LuxMin and LuxMax attributes, which are refreshed on
 * target change and whenever the system model reports a change to them, with 0 to 800 as the
 * fallback. The system model subscription is added in OnInitialized and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using SympholightCore.Workflow.Model;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Interfaces.Dali;
using A;

namespace SympholightCore.Workflow.Blocks.DaliGroup.Model
{
    internal sealed class DaliLightSensorDaliGroupRuntimeBlock : Dali.AbstractTargetBlock
    {
        #region Private members

        /// <summary>
        /// Standard-protocol signals carry an instance type. Only instances of this type are read
        /// as light sensor values, and all others are ignored.
        /// </summary>
        private const int LightSensorInstanceType = 4;

        /// <summary>
        /// The reading event port is looked up once, in the constructor. If the port is not an
        /// IRuntimeEventPort this stays null and no reading event is raised.
        /// </summary>
        private readonly IRuntimeEventPort m_del;
        private readonly ISystemModel m_systemModel;
        private DaliLightSensorValueType m_valueType;
        /// <summary>
        /// Together with the next four fields, this holds the cached last reading: the raw value,
        /// the raw minimum and maximum sent with it, the event value used for change detection, and
        /// the resolution.
        /// </summary>
        private ulong m_eventValue;
        private ulong m_luxMin2;
        private ulong m_luxMax2;
        private ushort m_luxPropertyChangedGroup;
        private byte m_luxSensorValueResolution;
        /// <summary>
        /// Set only from the continuous reading property. While it is false, every signal raises
        /// the reading event.
        /// </summary>
        private bool m_continous;
        /// <summary>
        /// Lux range of the targeted sensor, used only by the Lux value type. It is 0 to 800 when
        /// no light sensor is known.
        /// </summary>
        private ulong m_luxMinimum;
        private ulong m_luxMaximum;
        /// <summary>
        /// Holds the id last passed to HandleTargetChanged, which compares against it to skip
        /// repeated lookups for the same target.
        /// </summary>
        private Guid m_daliLightSensorDeviceId;
        private ISystemDevice m_daliLightSensor;

        #endregion


        #region Constructor(s)

        public DaliLightSensorDaliGroupRuntimeBlock(RuntimeWorkflowModel aRuntimeWorkflowModel, INotifyInitialized aNotifyScheduleParentInitialized,
                                ISystemModel systemModel,
                                IDevicesManager devicesManager,
                                ExternalDaliManager externalDaliManager,
                                Guid aCreatingBlockInstanceRef, object aState,
                                WorkflowScheduleModes aMode, Guid aOriginalBlockInstanceRef, Guid aTargetId)
            : base(aRuntimeWorkflowModel, aNotifyScheduleParentInitialized, DaliLightSensorBlockDescriptor.Definition, devicesManager, externalDaliManager,
                        aCreatingBlockInstanceRef, aState, aMode, aOriginalBlockInstanceRef, aTargetId)
        {
            m_systemModel = systemModel;

            m_daliLightSensorDeviceId = Guid.Empty;
            m_daliLightSensor = null;

            // ResetValues casts the value type property, so the base constructor has to have
            // created that property before this call.
            ResetValues();

            // Runs after ResetValues because, when the target is a light sensor, it replaces the
            // default 0 to 800 lux range with the sensor's own attributes.
            HandleTargetChanged( aTargetId );

            m_del = GetPort( DaliLightSensorBlockDescriptor.ReadingEventOutput ) as IRuntimeEventPort;
        }

        #endregion


        #region Overrides of Workflow

        public override bool IsTargetType( ISystemDeviceType deviceType )
        {
            // Both the OSM and the standard DALI light sensor types count as targets.
            return deviceType == DaliOsmInputTypes.DaliLightSensor || deviceType == DaliStdInputTypes.DaliStdInputLightSensor;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Pairs with the unsubscribe in OnDestroy. Attribute changes are tracked only between
            // those two calls.
            m_systemModel.AttributeChanged += SystemModelOnAttributeChanged;
        }

        protected override void OnDestroy()
        {
            m_systemModel.AttributeChanged -= SystemModelOnAttributeChanged;
            
            base.OnDestroy();
        }

        protected override bool RunInternal( object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule )
        {
            // Running the block does no work, because incoming signals drive the outputs. It
            // returns true at once with no blocks to wait for.
            waitingForBlocks = null;

            return true;
        }

        protected override void HandleDaliOsmInputSignal( DaliOsmInputSignalEventArgs e )
        {
            // Only value signals are read, and other OSM signal types are ignored.
            if ( e.SignalType == DaliOsmInputSignalEventArgs.InputSignalType.Value )
            {
                HandleLightSensorValue( e );
            }
        }

        protected override void HandleDaliStdInputSignal( DaliStdInputSignalEventArgs e )
        {
            // Standard signals of any other instance type are ignored.
            if ( e.InstanceType == LightSensorInstanceType )
            {
                HandleLightSensorValue( e );
            }
        }

        protected override void OnPropertyChanged( RuntimeBlockProperty property )
        {
            base.OnPropertyChanged( property );

            // Check, if the valuetype property changed
            if ( property.Descriptor.Identifier == DaliLightSensorBlockDescriptor.ValueTypeProperty.Identifier )
            {
                // update the live value
                m_valueType = ((RuntimeBlockProperty<DaliLightSensorValueType>)property).Value;

                // Re-renders the cached reading in the new unit without raising the reading event.
                HandleLightSensorValue( false );
                return;
            }
            // Check, if the continuous reading property changed
            if ( property.Descriptor.Identifier == DaliLightSensorBlockDescriptor.ContinuousReadingProperty.Identifier )
            {
                // update the live value
                m_continous = ((RuntimeBlockProperty<bool>)property).Value;
            }
        }

        protected override void OnTargetIdChanged( string newTargetId, string oldTargetId )
        {
            // Order matters: the base update runs first, then the cached reading and lux range are
            // cleared, then the sensor is looked up, then the ports are refreshed. The refresh
            // shows an empty reading (Percent 0, Absolute 0, Lux the range minimum) and raises no
            // event.
            base.OnTargetIdChanged( newTargetId, oldTargetId );

            ResetValues();

            Guid targetId;
            // A null, empty or unparsable id leaves targetId as Guid.Empty, which clears the
            // sensor reference.
            Guid.TryParse( newTargetId, out targetId );
            HandleTargetChanged( targetId );

            HandleLightSensorValue( false );
        }

        #endregion


        #region Event handlers

        private void SystemModelOnAttributeChanged(object sender, AttributeEventArgs e)
        {
            // Attribute changes are ignored while no light sensor is targeted.
            if (m_daliLightSensor == null) return;

            var sensor = e.Attribute.Owner as ISystemDevice;
            if (sensor != null && sensor.ID == m_daliLightSensor.ID)
            {
                // Only the lux range attributes of either sensor kind matter. Any other attribute
                // change on the sensor is ignored.
                if( e.Attribute.Descriptor == DaliStdInputLightSensorType.AttributeLuxMin ||
                    e.Attribute.Descriptor == DaliStdInputLightSensorType.AttributeLuxMax ||
                    e.Attribute.Descriptor == DaliOsmInputTypes.AttributeLsLuxMin ||
                    e.Attribute.Descriptor == DaliOsmInputTypes.AttributeLsLuxMax)
                {
                    RefreshSensorLux(  );
                    // Recomputes the outputs with the new range and raises the reading event even
                    // though no new signal arrived.
                    HandleLightSensorValue(true);
                }
            }
        }

        #endregion


        private void HandleTargetChanged( Guid aDaliDeviceId )
        {
            // With the same id as before, the lookup and the lux refresh are skipped.
            if (m_daliLightSensorDeviceId == aDaliDeviceId)
                return;

            m_daliLightSensorDeviceId = aDaliDeviceId;
            if (m_daliLightSensorDeviceId == Guid.Empty)
            {
                m_daliLightSensor = null;
            }
            else
            {
                var device = m_systemModel.GetDevice(m_daliLightSensorDeviceId);
                // Only DALI standard or OSM light sensors are kept. A device of any other type
                // clears the reference, so the lux range falls back to 0 to 800.
                if (DaliStdInputTypes.IsDaliStdInputLightSensorDeviceType(device.Type) ||
                    DaliOsmInputTypes.IsDaliOsmInputLightSensorDeviceType(device.Type))
                {
                    m_daliLightSensor = device;
                }
                else
                {
                    m_daliLightSensor = null;
                }
            }

            // Runs on every id change, including a change to Guid.Empty.
            RefreshSensorLux();
        }

        private void RefreshSensorLux()
        {
            // A stored sensor always passed one of the two type checks, so one of the two branches
            // applies. The attribute values are unboxed as uint, so an attribute holding a
            // different numeric type would throw InvalidCastException.
            if (m_daliLightSensor != null)
            {
                if (DaliStdInputTypes.IsDaliStdInputLightSensorDeviceType(m_daliLightSensor.Type))
                {
                    m_luxMinimum = (uint)m_daliLightSensor.GetAttributeValue(DaliStdInputLightSensorType.AttributeLuxMin);
                    m_luxMaximum = (uint)m_daliLightSensor.GetAttributeValue(DaliStdInputLightSensorType.AttributeLuxMax);
                }
                else if (DaliOsmInputTypes.IsDaliOsmInputLightSensorDeviceType(m_daliLightSensor.Type))
                {
                    m_luxMinimum = (uint)m_daliLightSensor.GetAttributeValue(DaliOsmInputTypes.AttributeLsLuxMin);
                    m_luxMaximum = (uint)m_daliLightSensor.GetAttributeValue(DaliOsmInputTypes.AttributeLsLuxMax);
                }
            }
            else
            {
                // With no sensor, the range falls back to 0 to 800 lux, the same range ResetValues
                // sets.
                m_luxMinimum = 0;
                m_luxMaximum = 800;
            }
        }

        private void HandleLightSensorValue( DaliInputSignalEventArgs e )
        {
            // A signal counts as a change when either its event value or its raw value differs
            // from the cached one. After a reset, a first signal with value 0 and event value 0
            // counts as unchanged.
            var propertyChanged = m_luxPropertyChangedGroup != e.EventValue || !(m_eventValue == e.Value);
            
            if( propertyChanged )
            {
                m_eventValue = e.Value;
                // Range and resolution are taken only from changed signals. An unchanged signal
                // keeps the previous ones.
                m_luxMin2 = e.ValueMin;
                m_luxMax2 = e.ValueMax;
                m_luxPropertyChangedGroup = e.EventValue;
                m_luxSensorValueResolution = e.Resolution;
            }

            // Continuous mode raises only on change; otherwise every signal raises, once the
            // outputs are set. Non-short-circuit OR; both operands are plain bools, so the result
            // equals ||.
            bool updateActual = !m_continous | propertyChanged;
            HandleLightSensorValue(updateActual);
        }

        private void HandleLightSensorValue( bool aUpdateActual )
        {
            // Resolution is written for every value type, before the value ports.
            SetPort( DaliLightSensorBlockDescriptor.ResolutionOutput, (long)m_luxSensorValueResolution );

            switch( m_valueType )
            {
            case DaliLightSensorValueType.Percent:
            {
                // A raw maximum of zero means no usable range, for instance before any reading.
                // The value is then shown as 0 rather than divided by zero.
                if (m_luxMax2 == 0)
                {
                    SetPort( DaliLightSensorBlockDescriptor.ValueOutput, 0d );
                }
                else
                { 
                    // Example: raw 127 with a raw maximum of 254 gives 127 * 100 / 254 = 50. A raw
                    // value above the maximum is clamped to 100. The multiplication by 100 happens
                    // in ulong, before the division in double.
                    double value = m_eventValue * 100 / (double)m_luxMax2;
                    if (value > 100) value = 100;
                    SetPort( DaliLightSensorBlockDescriptor.ValueOutput, value );
                }
                SetPort( DaliLightSensorBlockDescriptor.MinimumOutput, 0d );
                SetPort( DaliLightSensorBlockDescriptor.MaximumOutput, 100d );
                break;
            }
            case DaliLightSensorValueType.Absolute:
                {
                    // Outputs the raw value clamped to the raw maximum, with the raw range as
                    // minimum and maximum. The raw minimum is not used for clamping.
                    var luxValue = m_eventValue > m_luxMax2 ? m_luxMax2 : m_eventValue;
                    SetPort(DaliLightSensorBlockDescriptor.ValueOutput, (double)luxValue);
                    SetPort(DaliLightSensorBlockDescriptor.MinimumOutput, (double)m_luxMin2);
                    SetPort(DaliLightSensorBlockDescriptor.MaximumOutput, (double)m_luxMax2);
                    break;
                }
            case DaliLightSensorValueType.Lux:
            {
                    if (m_luxMax2 == 0)
                    {
                        // Without a raw maximum, the value is reported as the bottom of the lux
                        // range.
                        SetPort(DaliLightSensorBlockDescriptor.ValueOutput, (double)m_luxMinimum);
                    }
                    else
                    {
                        // Maps raw 0..max linearly onto the lux range. With lux 0 to 800 and a raw
                        // maximum of 254, raw 127 gives 0 + 127 * 800 / 254 = 400 lux. Results
                        // above the lux maximum are clamped.
                        double luxFactor = (m_luxMaximum - m_luxMinimum) / (double)m_luxMax2;
                        double luxValue = m_eventValue * luxFactor;
                        double luxActual = m_luxMinimum + luxValue;
                        if (luxActual > m_luxMaximum) luxActual = m_luxMaximum;
                        SetPort(DaliLightSensorBlockDescriptor.ValueOutput, luxActual);
                    }
                    SetPort(DaliLightSensorBlockDescriptor.MinimumOutput, (double)m_luxMinimum);
                    SetPort(DaliLightSensorBlockDescriptor.MaximumOutput, (double)m_luxMaximum);
                    break;
                }
            }

            // The ports above are written on every call. Only the reading event depends on this
            // flag.
            if( aUpdateActual )
            {
                m_del?.TriggerEvent();
            }
        }

        /// <summary>
        /// The unit is taken from the value type property (Percent by default); the 0–800 lux
        /// range matches the no-sensor fallback in RefreshSensorLux.
        /// </summary>
        private void ResetValues()
        {
            // Clears the cached reading, so the next signal with a non-zero value or event value
            // counts as a change. m_continous and the sensor reference are left unchanged.
            m_valueType = ((RuntimeBlockProperty<DaliLightSensorValueType>)GetProperty( DaliLightSensorBlockDescriptor.ValueTypeProperty.Identifier )).Value;
            m_luxMinimum = 0;
            m_luxMaximum = 800;
            m_luxPropertyChangedGroup = 0;
            m_eventValue = 0;
            m_luxMin2 = 0;
            m_luxMax2 = 0;
            m_luxSensorValueResolution = 0;
        }
    }
}
