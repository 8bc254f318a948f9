/*
 * Presents the push-button input attributes of the selected DALI devices as properties annotated
 * for a property editor: four timers as UInt32? and eight event flags as Boolean?.
 * OnInitializeProperties loads every cache from the device list through the base helper, and each
 * getter returns its cache. A timer setter leaves its cache alone and records an undoable
 * ChangeAttributeCommand on the selection's attribute accessors. The cache changes when
 * OnSystemModelAttributeChanged receives that attribute's descriptor, converts the value and names
 * the property in its ref argument. The flags have no setters, so only those two methods change
 * them.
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
    /// DALI Standard Input Push Button Selection Object
    /// </summary>
    public class DaliStdInputPushButtonSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// Short timer, in milliseconds by the display name; null until OnInitializeProperties or
        /// OnSystemModelAttributeChanged assigns it, and null again whenever the initialization
        /// helper yields null.
        /// </summary>
        private UInt32? _shortTimer;
        private UInt32? _doubleTimer;
        private UInt32? _repeatTimer;
        /// <summary>
        /// Like the other three timers this cache is unsigned, so it cannot hold a negative value.
        /// </summary>
        private UInt32? _stuckTimer;
        /// <summary>
        /// The eight flag caches below are read-only from outside and are filled by the same two
        /// methods as the timers.
        /// </summary>
        private Boolean? _enableButtonReleasedEvent;
        private Boolean? _enableButtonPressedEvent;
        private Boolean? _enableShortPressEvent;
        private Boolean? _enableDoublePressEvent;
        private Boolean? _enableLongPressStartEvent;
        private Boolean? _enableLongPressRepeatEvent;
        private Boolean? _enableLongPressStopEvent;
        private Boolean? _enableButtonStuckFreeEvent;


        /// <summary>
        /// Only forwards to the base constructor, so all twelve caches start null.
        /// </summary>
        public DaliStdInputPushButtonSelectionObject(Layout layout, IList<Int32> itemIndices, Boolean isGeneric, ICommandManager undoRedoMngr,
                ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup) :
            base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }

        /// <summary>
        /// ShortTimer Attribute
        /// </summary>
        [Description("Valid values from 0 to 5100 ms. Concider the internal ShortMin value of the real ballast. Value is set in 20 ms steps.")]
        [Category("DALI Push Button Input")]
        [DisplayName("Short Timer [ms]")]
        public UInt32? ShortTimer
        {
            get
            {
                // Returns the cache; assigning ShortTimer does not change it, only
                // OnSystemModelAttributeChanged or OnInitializeProperties does.
                return _shortTimer;
            }
            set
            {
                // Nullable comparison: with the cache at 40, assigning 40 records nothing, while
                // 60, or 40 against a null cache, counts as a change.
                if (_shortTimer != value)
                {
                    // Gets the ShortTimer accessors for every selected item; the command applies
                    // the new value to this array.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputPushButtonType.AttributeShortTimer);
                    // A null value is dropped, so neither the devices nor the cache change.
                    if(value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// DoubleTimer Attribute
        /// </summary>
        [Description("Valid values from 0 to 2000 ms. Concider the internal DoubleMin value of the real ballast. Value is set in 20 ms steps.")]
        [Category("DALI Push Button Input")]
        [DisplayName("Double Timer [ms]")]
        public UInt32? DoubleTimer
        {
            get
            {
                return _doubleTimer;
            }
            set
            {
                if (_doubleTimer != value)
                {
                    // Same steps as ShortTimer: compare with the cache, collect the DoubleTimer
                    // accessors, then record a command for a non-null value.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputPushButtonType.AttributeDoubleTimer);
                    // The value is forwarded as given, so 2500 is not clipped to the described
                    // 2000 maximum and 30 is not rounded to a 20 ms step here.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// RepeatTimer Attribute
        /// </summary>
        [Description("Valid values from 100 to 2000 ms.")]
        [Category("DALI Push Button Input")]
        [DisplayName("Repeat Timer [ms]")]
        public UInt32? RepeatTimer
        {
            get
            {
                return _repeatTimer;
            }
            set
            {
                if (_repeatTimer != value)
                {
                    // RepeatTimer follows the same pattern: accessors first, then a command only
                    // for a non-null value.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputPushButtonType.AttributeRepeatTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// StuckTimer Attribute
        /// </summary>
        [Description("Valid values from 5 to 255 seconds.")]
        [Category("DALI Push Button Input")]
        [DisplayName("Stuck Timer [ms]")]
        public UInt32? StuckTimer
        {
            get
            {
                return _stuckTimer;
            }
            set
            {
                if (_stuckTimer != value)
                {
                    // StuckTimer uses the same compare, collect and record steps. The value goes
                    // to the command in whatever unit the caller gives, with no conversion in this
                    // class.
                    IAttributeAccessorBase[] attrInstances = GetAttribCollection(DaliStdInputPushButtonType.AttributeStuckTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attrInstances, Focus));
                }
            }
        }

        /// <summary>
        /// EnableButtonReleasedEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Released Event")]
        [Description("Enable Released Event.")]
        public Boolean? EnableButtonReleasedEvent
        {
            get
            {
                // No setter: this flag comes only from initialization or the change notification.
                return _enableButtonReleasedEvent;
            }
        }

        /// <summary>
        /// EnableButtonPressedEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Pressed Event")]
        [Description("Enable Pressed Event.")]
        public Boolean? EnableButtonPressedEvent
        {
            get
            {
                return _enableButtonPressedEvent;
            }
        }

        /// <summary>
        /// EnableShortPressEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Short Press Event")]
        [Description("Enable Short Press Event.")]
        public Boolean? EnableShortPressEvent
        {
            get
            {
                // Like every flag getter, this returns the cached value, which is null until it is
                // initialized or notified.
                return _enableShortPressEvent;
            }
        }
        /// <summary>
        /// EnableDoublePressEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Double Press Event")]
        [Description("Enable Double Press Event.")]
        public Boolean? EnableDoublePressEvent
        {
            get
            {
                return _enableDoublePressEvent;
            }
        }
        /// <summary>
        /// EnableLongPressStartEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Long Press Start Event")]
        [Description("Enable Long Press Start Event.")]
        public Boolean? EnableLongPressStartEvent
        {
            get
            {
                return _enableLongPressStartEvent;
            }
        }
        /// <summary>
        /// EnableLongPressRepeatEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Long Press Repeat Event")]
        [Description("Enable Long Press Repeat Event.")]
        public Boolean? EnableLongPressRepeatEvent
        {
            get
            {
                return _enableLongPressRepeatEvent;
            }
        }
        /// <summary>
        /// EnableLongPressStopEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Long Press Stop Event")]
        [Description("Enable Long Press Stop Event.")]
        public Boolean? EnableLongPressStopEvent
        {
            get
            {
                return _enableLongPressStopEvent;
            }
        }
        /// <summary>
        /// EnableButtonStuckFreeEvent Attribute
        /// </summary>
        [Category("DALI Push Button Input")]
        [DisplayName("Stuck/Free Event")]
        [Description("Enable Stuck/Free Event")]
        public Boolean? EnableButtonStuckFreeEvent
        {
            get
            {
                return _enableButtonStuckFreeEvent;
            }
        }

        /// <summary>
        /// Tests the changed descriptor against this type's twelve descriptors in declaration
        /// order; the first match converts the value into its cache and writes the property's name
        /// into name. A descriptor from another type matches none, so caches and name are left as
        /// they were.
        /// </summary>
        public override void OnSystemModelAttributeChanged(Object sender, IAttributeDescriptorBase attributeDescriptor, Object value, ref String name)
        {
            if(attributeDescriptor == DaliStdInputPushButtonType.AttributeShortTimer)
            {
                // Convert.ToUInt32 maps null to 0 and throws OverflowException for negative values
                // or values above UInt32.MaxValue. It rounds a fractional value to the nearest
                // integer with ties to even, so 20.5 becomes 20 and 21.5 becomes 22.
                _shortTimer = Convert.ToUInt32(value);
                // The literal matches the property name ShortTimer and has to be kept in step with
                // it if the property is renamed.
                name = "ShortTimer";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeDoubleTimer)
            {
                _doubleTimer = Convert.ToUInt32(value);
                name = "DoubleTimer";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeRepeatTimer)
            {
                _repeatTimer = Convert.ToUInt32(value);
                name = "RepeatTimer";

            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeStuckTimer)
            {
                // The same conversion rules apply to StuckTimer: null becomes 0 and out-of-range
                // values throw before the cache or name is touched.
                _stuckTimer = Convert.ToUInt32(value);
                name = "StuckTimer";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableButtonReleasedEvent)
            {
                // Convert.ToBoolean maps null to false and any nonzero number to true. A string
                // must read True or False in any case, or a FormatException is thrown.
                _enableButtonReleasedEvent = Convert.ToBoolean(value);
                name = "EnableButtonReleasedEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableButtonPressedEvent)
            {
                _enableButtonPressedEvent = Convert.ToBoolean(value);
                name = "EnableButtonPressedEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableShortPressEvent)
            {
                _enableShortPressEvent = Convert.ToBoolean(value);
                name = "EnableShortPressEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableDoublePressEvent)
            {
                _enableDoublePressEvent = Convert.ToBoolean(value);
                name = "EnableDoublePressEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableLongPressStartEvent)
            {
                _enableLongPressStartEvent = Convert.ToBoolean(value);
                name = "EnableLongPressStartEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableLongPressRepeatEvent)
            {
                _enableLongPressRepeatEvent = Convert.ToBoolean(value);
                name = "EnableLongPressRepeatEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableLongPressStopEvent)
            {
                _enableLongPressStopEvent = Convert.ToBoolean(value);
                name = "EnableLongPressStopEvent";
            }
            else if (attributeDescriptor == DaliStdInputPushButtonType.AttributeEnableButtonStuckFreeEvent)
            {
                // The last branch; a descriptor that reaches past it changes nothing in this
                // object.
                _enableButtonStuckFreeEvent = Convert.ToBoolean(value);
                name = "EnableButtonStuckFreeEvent";
            }
        }

        /// <summary>
        /// Initialize Properties based upon a set of system devices
        /// </summary>
        /// <param name="devices"></param>
        public override void OnInitializeProperties(List<ISystemDevice> devices)
        {
            // The timers pass UInt32 as the type argument, so the helper's nullable result matches
            // the UInt32? caches.
            _shortTimer = AreAllPropertyValueStructsUnique<UInt32>(devices, DaliStdInputPushButtonType.AttributeShortTimer);
            _doubleTimer = AreAllPropertyValueStructsUnique<UInt32>(devices, DaliStdInputPushButtonType.AttributeDoubleTimer);
            _repeatTimer = AreAllPropertyValueStructsUnique<UInt32>(devices, DaliStdInputPushButtonType.AttributeRepeatTimer);
            _stuckTimer = AreAllPropertyValueStructsUnique<UInt32>(devices, DaliStdInputPushButtonType.AttributeStuckTimer);
            // The flags load the same way with Boolean; each of the twelve calls reads its own
            // descriptor, so their order has no effect.
            _enableButtonReleasedEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableButtonReleasedEvent);
            _enableButtonPressedEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableButtonPressedEvent);
            _enableShortPressEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableShortPressEvent);
            _enableDoublePressEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableDoublePressEvent);
            _enableLongPressStartEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableLongPressStartEvent);
            _enableLongPressRepeatEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableLongPressRepeatEvent);
            _enableLongPressStopEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableLongPressStopEvent);
            // After this call every getter reflects the given device list until a change
            // notification overwrites an individual cache.
            _enableButtonStuckFreeEvent = AreAllPropertyValueStructsUnique<Boolean>(devices, DaliStdInputPushButtonType.AttributeEnableButtonStuckFreeEvent);
        }
    }
}
