/*
 * Exposes three generic-input settings of the selected DALI devices in the property grid: the poll
 * interval, the event priority and the event filter. Each property follows the same pattern. The
 * getter returns a nullable backing field, and the setter, when the value differs and is not null,
 * records an undo/redo ChangeAttributeCommand for that attribute's collection. The backing fields
 * change only in OnInitializeProperties, which reads the selected devices, and in
 * OnSystemModelAttributeChanged, which converts the reported value to the field's type and sets
 * the display name through the ref parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Dali.Annotations;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class DaliStdInputGenericSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// One nullable field per attribute, so the grid can show an empty cell. No setter writes
        /// these fields.
        /// </summary>
        uint? ValuePollRateInSecondsInternal;
        byte? EventPriorityInternal;
        uint? EventFilterInternal;

        public DaliStdInputGenericSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }


        #region SystemGroup

        [DisplayName("Value Poll Rate [s]")]
        [Description("Set the time intervall in seconds for read the input vale from device (0=disabled). " +
            "Normally the device will eventing the changed value, so set this to 0.")]
        [Category("DALI Generic Input")]
        // ReSharper disable once InconsistentNaming
        public uint? ValuePollRateInSeconds
        {
            get { return ValuePollRateInSecondsInternal; }

            set
            {
                // A lifted comparison: with the field null, entering 0 still counts as a change
                // and records a command.
                if (ValuePollRateInSecondsInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputGenericType.AttributeValuePollRateInSeconds);
                    // A null entry records nothing. The setter does no range check of its own
                    // beyond the uint type.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }


        [DisplayName("Event Priority")]
        [Description("The priority of sending event by the input device to the DALI bus, 4 is the default value.")]
        [Category("DALI Generic Input")]
        // ReSharper disable once InconsistentNaming
        public byte? EventPriority
        {
            get { return EventPriorityInternal; }

            set
            {
                // The byte type alone limits entries to 0–255. No further bound is checked before
                // recording.
                if (EventPriorityInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputGenericType.AttributeEventPriority);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }


        [DisplayName("Event Filter")]
        [Description("The filter of sendding events to the DALI bus, the default value is 16777215. " +
            "See at the DALI device documentation for getting more details.")]
        [Category("DALI Generic Input")]
        public uint? EventFilter
        {
            get { return EventFilterInternal; }

            set
            {
                // The same pattern applies. Re-entering the shown filter value records no command.
                if (EventFilterInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputGenericType.AttributeEventFilter);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }

        #endregion // SystemGroup



        /// <summary>
        /// Only the three generic-input descriptors are handled. For any other descriptor, the
        /// fields and name are left as they are.
        /// </summary>
        public override void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor,
            object value, ref string name)
        {
            if (attributeDescriptor == DaliStdInputGenericType.AttributeValuePollRateInSeconds)
            {
                // Convert.ToUInt32 returns 0 for null and throws OverflowException for a negative
                // value or one above uint.MaxValue.
                ValuePollRateInSecondsInternal = Convert.ToUInt32(value);
                name = ResourcesPropertyEditor.DALIInput_ValuePollRate;
            }
            else if (attributeDescriptor == DaliStdInputGenericType.AttributeEventPriority)
            {
                // Convert.ToByte throws OverflowException above 255. For example, a reported 300
                // raises before the field or name is assigned.
                EventPriorityInternal = Convert.ToByte(value);
                name = ResourcesPropertyEditor.DALIInput_EventPriority;
            }
            else if (attributeDescriptor == DaliStdInputGenericType.AttributeEventFilter)
            {
                EventFilterInternal = Convert.ToUInt32(value);
                name = ResourcesPropertyEditor.DALIInput_EventFilter;
            }
        }



        /// <summary>
        /// Each field is set from the base helper's result for its own attribute across the
        /// selected devices. A null result shows as an empty cell.
        /// </summary>
        public override void OnInitializeProperties(System.Collections.Generic.List<Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice> devices)
        {
            ValuePollRateInSecondsInternal = AreAllPropertyValueStructsUnique<uint>(devices, DaliStdInputGenericType.AttributeValuePollRateInSeconds);
            EventFilterInternal = AreAllPropertyValueStructsUnique<uint>(devices, DaliStdInputGenericType.AttributeEventFilter);
            EventPriorityInternal = AreAllPropertyValueStructsUnique<byte>(devices, DaliStdInputGenericType.AttributeEventPriority);
        }
    }
}
