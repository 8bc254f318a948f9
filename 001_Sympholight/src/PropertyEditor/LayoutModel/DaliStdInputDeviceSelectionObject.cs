/*
 * Exposes the memory-bank setup of the selected DALI input devices as a single property-grid
 * entry. The attribute is stored as a string. The setter records value.Content through an
 * undo/redo ChangeAttributeCommand, while OnSystemModelAttributeChanged and OnInitializeProperties
 * rebuild a DaliMemoryBanks from that string. The setter never assigns _memoryBank itself, so the
 * getter reflects only what those two methods last stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Dali.Annotations;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class DaliStdInputDeviceSelectionObject : DaliFixtureSelectionObject
    {
        /// <summary>
        /// Null when nothing has been loaded or when the helper in OnInitializeProperties returned
        /// null.
        /// </summary>
        [CanBeNull]
        DaliMemoryBanks _memoryBank;

        public DaliStdInputDeviceSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
        {
        }


        #region SystemGroup

        [CanBeNull]
        [DisplayName("Memory Banks")]
        [Description(
            "Use the Memory Banks to define manufacturer specific setup.\n" +
            "Bank 0 and bank 1 are not writable, address 0, 1, 2 and 255 are not writable, too!\n" +
            "Example:\n" +
            "2{10:1, 11:2}\n" +
            "set the manufacturer memory bank 2 at address 10 to 1 and at address 11 to 2.")]
        [Category("DALI Input Device")]
        public DaliMemoryBanks MemoryBanks
        {
            get { return _memoryBank; }
            set
            {
                // While the current bank is null, every edit goes on to the command step.
                // Otherwise, an edit that Equals the current bank is dropped.
                if (_memoryBank == null || !_memoryBank.Equals(value))
                {
                    var itemList = GetAttribCollection(DaliStdInputDeviceType.AttributeMemoryBanks);
                    // A null value records nothing. The command receives the Content string, not
                    // the DaliMemoryBanks object, which matches the string cast on the way back
                    // in.
                    if (value != null)
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Content, itemList, Focus, true));
                }
            }
        }
        #endregion // SystemGroup



        public override void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor,
            object value, ref string name)
        {
            if (attributeDescriptor == DaliStdInputDeviceType.AttributeMemoryBanks)
            {
                // The cast throws InvalidCastException when the attribute value is not a string.
                _memoryBank = new DaliMemoryBanks((string)value);
                name = ResourcesPropertyEditor.DALIInputDevice_MemoryBanks;
            }
        }



        /// <summary>
        /// Reads the shared memory-bank string through the base helper. A null result leaves
        /// _memoryBank null rather than building a bank from null.
        /// </summary>
        public override void OnInitializeProperties(System.Collections.Generic.List<Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice> devices)
        {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            var val = AreAllPropertyValueClassesUnique<string>(devices, DaliStdInputDeviceType.AttributeMemoryBanks);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            _memoryBank = (val == null) ? null : new DaliMemoryBanks(val);
        }

    }
}
