/*
 * Exposes six light-sensor settings of the selected DALI input devices in the property grid: the
 * lux range, two hysteresis values, a report timer and a deadtime timer. Every property uses the
 * same one-way flow. Its setter records an undo/redo ChangeAttributeCommand when the entered value
 * is non-null and differs from the backing field, but it never writes that field. The fields are
 * filled by OnInitializeProperties from the selected devices, and updated by
 * OnSystemModelAttributeChanged, which converts the reported value to each field's type and
 * returns a display name through the ref parameter. None of the setters enforces the ranges or the
 * LuxMin/LuxMax ordering stated in the Description texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Dali.Annotations;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class DaliStdInputLightSensorSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// Signed ints, so the grid accepts negative lux values. Nothing here checks one value
        /// against the other.
        /// </summary>
        int? LuxMinInternal;
        int? LuxMaxInternal;
        /// <summary>
        /// Byte-typed, so the grid limits input to 0–255, wider than the 0–25 stated for the
        /// property.
        /// </summary>
        byte? HysteresisInternal;
        byte? HysteresisMinInternal;
        /// <summary>
        /// Byte here, whereas the absolute-input object holds its report timer as a double. Each
        /// value is converted to match its own field type.
        /// </summary>
        byte? ReportTimerInternal;
        /// <summary>
        /// A double holding seconds. The stated 0–12.75 range in 0.05 s steps gives 12.75 / 0.05 =
        /// 255 steps, but nothing here rounds or snaps an entry.
        /// </summary>
        double? DeadtimeTimerInternal;

        public DaliStdInputLightSensorSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }


        #region SystemGroup

        [DisplayName("Min Sensor Value [lux]")]
        [Description("Set the minimal lux value of the  light sensor. The internally sensors value range will scaled from Lux Min to Lux Max. Lux Min must be less than Lux Max.")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public int? LuxMin
        {
            get { return LuxMinInternal; }

            set
            {
                // A lifted comparison: with the field null (empty cell), any entered number counts
                // as a change.
                if (LuxMinInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeLuxMin);
                    // Passes the unwrapped int. The other setters pass the nullable itself, which
                    // boxes to the same underlying value once it is non-null.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, itemList, Focus, true));
                }
            }
        }

        [DisplayName("Max Sensor Value [lux]")]
        [Description("Set the maximal lux value of the  light sensor. The internally sensors value range will scaled from Lux Min to Lux Max. Lux Min must be less than Lux Max.")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public int? LuxMax
        {
            get { return LuxMaxInternal; }

            set
            {
                // Independent of LuxMin: entering a LuxMax below the current LuxMin is still
                // recorded.
                if (LuxMaxInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeLuxMax);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, itemList, Focus, true));
                }
            }
        }


        [DisplayName("Hysteresis [%]")]
        [Description("Valid  values from 0 to 25.")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public byte? Hysteresis
        {
            get { return HysteresisInternal; }

            set
            {
                // The 0–25 range is not checked. For example, entering 40 differs from the field
                // and is recorded as is.
                if (HysteresisInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeHysteresis);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }

        [DisplayName("Hysteresis Min [%]")]
        [Description("Valid  values from 0 to 25.")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public byte? HysteresisMin
        {
            get { return HysteresisMinInternal; }

            set
            {
                if (HysteresisMinInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeHysteresisMin);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }

        [DisplayName("Report Timer [s]")]
        [Description("Valid  values from 1 to 255.")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public byte? ReportTimer
        {
            get { return ReportTimerInternal; }

            set
            {
                // Entering 0 is recorded even though 1 is the stated minimum, since only null and
                // unchanged values are skipped.
                if (ReportTimerInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeReportTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }


        [DisplayName("Deadtime Timer [s]")]
        [Description("Valid values from 0.0 to 12.75 seconds in 50 ms steps.\n" +
            "Example:\n" +
            "0, 0.05 , 0.1, 0.15 .. 12.75")]
        [Category("DALI Light Sensor Input")]
        // ReSharper disable once InconsistentNaming
        public double? DeadtimeTimer
        {
            get { return DeadtimeTimerInternal; }

            set
            {
                // An exact double comparison. For example, 0.15 entered against a stored value
                // that differs only in its last bits still records a command.
                if (DeadtimeTimerInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputLightSensorType.AttributeDeadtimeTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }



        #endregion // SystemGroup

        /// <summary>
        /// Matches the descriptor by reference against each of the six attributes in turn. An
        /// unmatched descriptor leaves every field and the name unchanged.
        /// </summary>
        public override void OnSystemModelAttributeChanged(object sender, Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase attributeDescriptor,
            object value, ref string name)
        {
            if (attributeDescriptor == DaliStdInputLightSensorType.AttributeLuxMin)
            {
                // Convert.ToInt32 returns 0 for null and throws when the value does not fit an
                // int.
                LuxMinInternal = Convert.ToInt32(value);
                name = ResourcesPropertyEditor.DALIInput_LuxMin;
            }
            else if (attributeDescriptor == DaliStdInputLightSensorType.AttributeLuxMax)
            {
                LuxMaxInternal = Convert.ToInt32(value);
                name = ResourcesPropertyEditor.DALIInput_LuxMax;
            }
            else if (attributeDescriptor == DaliStdInputLightSensorType.AttributeHysteresis)
            {
                // Convert.ToByte throws OverflowException above 255, and this happens before the
                // field or name is set. Values 26–255 are stored without complaint.
                HysteresisInternal = Convert.ToByte(value);
                name = ResourcesPropertyEditor.DALIInput_Hysteresis;
            }
            else if (attributeDescriptor == DaliStdInputLightSensorType.AttributeHysteresisMin)
            {
                HysteresisMinInternal = Convert.ToByte(value);
                name = ResourcesPropertyEditor.DALIInput_HysteresisMin;
            }
            else if (attributeDescriptor == DaliStdInputLightSensorType.AttributeReportTimer)
            {
                ReportTimerInternal = Convert.ToByte(value);
                name = ResourcesPropertyEditor.DALIInput_ReportTimer;
            }
            else if (attributeDescriptor == DaliStdInputLightSensorType.AttributeDeadtimeTimer)
            {
                // Stored unrounded, so a reported value off the 0.05 s grid shows as is.
                DeadtimeTimerInternal = Convert.ToDouble(value);
                name = ResourcesPropertyEditor.DALIInput_DeadtimeTimer;
            }

        }

        /// <summary>
        /// Each field is set from the base helper's result for its own attribute across the
        /// selected devices. A null result leaves that cell empty in the grid.
        /// </summary>
        public override void OnInitializeProperties(System.Collections.Generic.List<Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice> devices)
        {
            LuxMinInternal = AreAllPropertyValueStructsUnique<int>(devices, DaliStdInputLightSensorType.AttributeLuxMin);
            LuxMaxInternal = AreAllPropertyValueStructsUnique<int>(devices, DaliStdInputLightSensorType.AttributeLuxMax);
            HysteresisInternal = AreAllPropertyValueStructsUnique<byte>(devices, DaliStdInputLightSensorType.AttributeHysteresis);
            HysteresisMinInternal = AreAllPropertyValueStructsUnique<byte>(devices, DaliStdInputLightSensorType.AttributeHysteresisMin);
            ReportTimerInternal = AreAllPropertyValueStructsUnique<byte>(devices, DaliStdInputLightSensorType.AttributeReportTimer);
            DeadtimeTimerInternal = AreAllPropertyValueStructsUnique<double>(devices, DaliStdInputLightSensorType.AttributeDeadtimeTimer);
        }
    }
}
