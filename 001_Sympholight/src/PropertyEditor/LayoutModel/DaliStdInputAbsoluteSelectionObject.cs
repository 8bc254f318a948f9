/*
 * Exposes two timer settings of the selected absolute-input DALI devices as property-grid entries
 * in one category. Values travel one way through undo/redo: an edit in the grid records a
 * ChangeAttributeCommand against the matching attribute collection. The backing fields are written
 * only by OnInitializeProperties, from the selected devices, and by OnSystemModelAttributeChanged
 * when it is called with a matching descriptor. So each getter shows the last value stored by
 * those two methods, not the last value typed into the grid.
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
    public class DaliStdInputAbsoluteSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// Nullable, so the grid can show an empty cell. The property setter never writes this
        /// field; only the two override methods below do.
        /// </summary>
        double? ReportTimerInternal;
        double? DeadtimeTimerInternal;

        public DaliStdInputAbsoluteSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }


        #region SystemGroup


        [DisplayName("Report Timer [s]")]
        [Description("")]
        [Category("DALI Absolute Input")]
        // ReSharper disable once InconsistentNaming
        public double? ReportTimer
        {
            get { return ReportTimerInternal; }

            set
            {
                // This is a lifted nullable comparison, so a null field differs from any number.
                // With the field null, entering 2.5 records a command; entering the value already
                // shown records nothing.
                if (ReportTimerInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputAbsoluteType.AttributeReportTimer);
                    // A cleared (null) entry still fetches the collection but records no command,
                    // so neither the devices nor the field change.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }

        [DisplayName("Deadtime Timer [s]")]
        [Description("")]
        [Category("DALI Absolute Input")]
        // ReSharper disable once InconsistentNaming
        public double? DeadtimeTimer
        {
            get { return DeadtimeTimerInternal; }

            set
            {
                if (DeadtimeTimerInternal != value)
                {
                    var itemList = GetAttribCollection(DaliStdInputAbsoluteType.AttributeDeadtimeTimer);
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, itemList, Focus, true));
                }
            }
        }



        #endregion // SystemGroup



        public override void OnSystemModelAttributeChanged(object sender, Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase attributeDescriptor,
            object value, ref string name)
        {
            // Descriptors are compared by reference. A descriptor that matches neither branch
            // leaves both fields and name untouched.
            if (attributeDescriptor == DaliStdInputAbsoluteType.AttributeReportTimer)
            {
                ReportTimerInternal = Convert.ToDouble(value);
                name = ResourcesPropertyEditor.DALIInput_ReportTimer;
            }
            else if (attributeDescriptor == DaliStdInputAbsoluteType.AttributeDeadtimeTimer)
            {
                DeadtimeTimerInternal = Convert.ToDouble(value);
                name = ResourcesPropertyEditor.DALIInput_DeadtimeTimer;
            }
        }



        public override void OnInitializeProperties(System.Collections.Generic.List<Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice> devices)
        {
            // Each field takes the base helper's result for its own attribute across the selected
            // devices, including null.
            ReportTimerInternal = AreAllPropertyValueStructsUnique<double>(devices, DaliStdInputAbsoluteType.AttributeReportTimer);
            DeadtimeTimerInternal = AreAllPropertyValueStructsUnique<double>(devices, DaliStdInputAbsoluteType.AttributeDeadtimeTimer);
        }


    }
}
