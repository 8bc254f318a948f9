/*
 * Exposes the occupancy-sensor attributes of the selected DALI devices as properties annotated for
 * a property editor: three timers as Double? and five event flags as Boolean?.
 * OnInitializeProperties fills every cached field from the device list through the base helper,
 * and each getter returns its cache. A timer setter does not write its cache. It records an
 * undoable ChangeAttributeCommand on the selection's attribute accessors, and the cache changes
 * only when OnSystemModelAttributeChanged receives the matching descriptor, converts the value and
 * reports the property name through its ref argument. The flags have no setters, so only those two
 * methods change them.
 */
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using SympholightCore.DaliSL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sympholight.Interfaces.Wave3D.Tools;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// DALI Standard Input Occupancy Sensor Selection Object
    /// </summary>
    public class DaliStdInputOccupancySensorSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// Cached hold timer in seconds, taken from the display name; within this class it is
        /// written only by OnInitializeProperties and OnSystemModelAttributeChanged, never by the
        /// HoldTimer setter.
        /// </summary>
        private Double? _holdTimer;
        private Double? _reportTimer;
        private Double? _deadtimeTimer;
        /// <summary>
        /// The event flags are nullable like the timers and are filled by the same two methods, but
        /// no setter exposes them for writing.
        /// </summary>
        private Boolean? _enableOccupiedEvent;
        private Boolean? _enableVacantEvent;
        private Boolean? _enableRepeatEvent;
        private Boolean? _enableMovementEvent;
        private Boolean? _enableNoMovementEvent;

        /// <summary>
        /// Forwards every argument to the base constructor and sets no sensor-specific state, so
        /// all caches stay null until OnInitializeProperties or OnSystemModelAttributeChanged
        /// assigns them.
        /// </summary>
        public DaliStdInputOccupancySensorSelectionObject(Layout layout, IList<Int32> itemIndices, Boolean isGeneric, ICommandManager undoRedoMngr,
                ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup) :
            base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }

        /// <summary>
        /// Hold Timer Attribute
        /// </summary>
        [Description("Valid values from 0 to 2550 seconds in 10 second steps.\nExample:\n1, 10, 20,30 .. 2550")]
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Hold Timer [s]")]
        public Double? HoldTimer
        {
            get
            {
                // Returns the cached value rather than reading the devices, so it reflects the
                // last initialization or change notification.
                return _holdTimer;
            }
            set
            {
                // Lifted nullable comparison: a cache of null against 30.0 counts as different,
                // and 30.0 against 30.0 as equal, so re-entering the shown value records no
                // command.
                if (_holdTimer != value)
                {
                    // Collects the HoldTimer accessors for the selected items; this array is what
                    // the recorded command changes.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputOccupancySensorType.AttributeHoldTimer);
                    // A null value records nothing, so the devices and the cache keep their
                    // previous values.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// Report Timer Attribute
        /// </summary>
        [Description("Valid values from 1 to 255 seconds.")]
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Report Timer [s]")]
        public Double? ReportTimer
        {
            get
            {
                return _reportTimer;
            }
            set
            {
                if (_reportTimer != value)
                {
                    // As with HoldTimer, the value reaches the command as given: no clamp to the
                    // described 1 to 255 range is applied here, and _reportTimer is left for the
                    // change notification to update.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputOccupancySensorType.AttributeReportTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// Deadtime Timer Attribute
        /// </summary>
        [Description("Valid values from 0.0 to 12.75 seconds in 50 ms steps.\nExample:\n0, 0.05 , 0.1, 0.15 .. 12.75")]
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Deadtime Timer [s]")]
        public Double? DeadtimeTimer
        {
            get
            {
                return _deadtimeTimer;
            }
            set
            {
                if (_deadtimeTimer != value)
                {
                    // A value such as 0.07 is forwarded unchanged; this class does not snap it to
                    // the 0.05 second steps named in the description.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputOccupancySensorType.AttributeDeadtimeTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// EnableOccupiedEvent Attribute
        /// </summary>
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Occupied Event")]
        [Description("Enable Occupied Event")]
        public Boolean? EnableOccupiedEvent
        {
            // No setter: the flag can only be read here, and its value comes from initialization
            // or from OnSystemModelAttributeChanged.
            get
            {
                return _enableOccupiedEvent;
            }
        }

        /// <summary>
        /// EnableVacantEvent Attribute
        /// </summary>
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Vacant Event")]
        [Description("Enable Vacant Event")]
        public Boolean? EnableVacantEvent
        {
            get
            {
                return _enableVacantEvent;
            }
        }

        /// <summary>
        /// EnableRepeatEvent Attribute
        /// </summary>
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Repeat Event")]
        [Description("Enable Movement Event")]
        public Boolean? EnableRepeatEvent
        {
            get
            {
                return _enableRepeatEvent;
            }
        }

        /// <summary>
        /// EnableMovementEvent Attribute
        /// </summary>
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("Movement Event")]
        [Description("Enable Movement Event")]
        public Boolean? EnableMovementEvent
        {
            get
            {
                return _enableMovementEvent;
            }
        }

        /// <summary>
        /// EnableNoMovementEvent Attribute
        /// </summary>
        [Category("DALI Occupancy Sensor Input")]
        [DisplayName("No Movement Event")]
        [Description("Enable No Movement Event")]
        public Boolean? EnableNoMovementEvent
        {
            get
            {
                return _enableNoMovementEvent;
            }
        }

        /// <summary>
        /// Tests the changed descriptor against this type's eight descriptors in turn; the first
        /// match converts the value into its cache and writes that property's name into name. A
        /// descriptor that matches none leaves every cache and name unchanged.
        /// </summary>
        public override void OnSystemModelAttributeChanged(Object sender, IAttributeDescriptorBase attributeDescriptor, Object value, ref String name)
        {
            if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeHoldTimer)
            {
                _holdTimer = Convert.ToDouble(value);
                // The string is the property's own name, so it stays correct only if HoldTimer and
                // this literal are renamed together.
                name = "HoldTimer";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeReportTimer)
            {
                _reportTimer = Convert.ToDouble(value);
                name = "ReportTimer";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeDeadtimeTimer)
            {
                _deadtimeTimer = Convert.ToDouble(value);
                name = "DeadtimeTimer";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeEnableOccupiedEvent)
            {
                // Convert.ToBoolean maps null to false and any nonzero number to true. A string
                // must read True or False in any case, or a FormatException is thrown.
                _enableOccupiedEvent = Convert.ToBoolean(value);
                name = "EnableOccupiedEvent";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeEnableVacantEvent)
            {
                _enableVacantEvent = Convert.ToBoolean(value);
                name = "EnableVacantEvent";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeEnableRepeatEvent)
            {
                _enableRepeatEvent = Convert.ToBoolean(value);
                name = "EnableRepeatEvent";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeEnableMovementEvent)
            {
                _enableMovementEvent = Convert.ToBoolean(value);
                name = "EnableMovementEvent";
            }
            else if (attributeDescriptor == DaliStdInputOccupancySensorType.AttributeEnableNoMovementEvent)
            {
                _enableNoMovementEvent = Convert.ToBoolean(value);
                name = "EnableNoMovementEvent";
            }
        }

        /// <summary>
        /// Initialize Properties based upon a set of system devices
        /// </summary>
        /// <param name="devices"></param>
        public override void OnInitializeProperties(List<ISystemDevice> devices)
        {
            // Each cache receives the nullable result the base helper returns for one descriptor
            // across the whole device list; the eight calls read different descriptors, so their
            // order does not matter.
            _holdTimer = AreAllPropertyValueStructsUnique<Double>(devices, DaliStdInputOccupancySensorType.AttributeHoldTimer);
            _reportTimer = AreAllPropertyValueStructsUnique<Double>(devices, DaliStdInputOccupancySensorType.AttributeReportTimer);
            _deadtimeTimer = AreAllPropertyValueStructsUnique<Double>(devices, DaliStdInputOccupancySensorType.AttributeDeadtimeTimer);
            // The flags use Boolean as the type argument, so the helper's result matches the
            // Boolean? fields.
            _enableOccupiedEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputOccupancySensorType.AttributeEnableOccupiedEvent);
            _enableVacantEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputOccupancySensorType.AttributeEnableVacantEvent);
            _enableRepeatEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputOccupancySensorType.AttributeEnableRepeatEvent);
            _enableMovementEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputOccupancySensorType.AttributeEnableMovementEvent);
            _enableNoMovementEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputOccupancySensorType.AttributeEnableNoMovementEvent);

        }
    }
}
