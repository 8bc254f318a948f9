/*
 * Lets a layout label be selected like fixtures for the property editor. The constructor passes
 * every selection argument to the base unchanged, with null as the last one, and keeps the label
 * in a public field for later lookup.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Interfaces.Wave3D.Tools;
using System.Collections.Generic;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class FixtureSelectionObjectLabel : FixtureSelectionObject
    {
        #region Methods (1) 

        // Public Methods (1) 

        public FixtureSelectionObjectLabel(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutLabel label)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, sceneToolManager, focus, null)
        {
            // Only the label is stored here; everything else lives in the base selection object.
            Label = label;
        }

        #endregion Methods 

        #region Fields (1) 

        // Public Fields (1) 

        public LayoutLabel Label;

        #endregion Fields 
    }
}
