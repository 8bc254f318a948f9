/*
 * Lets a layout image be selected like fixtures and shown in the property editor. The constructor
 * passes every selection argument to the base unchanged, with null as the last one, and keeps the
 * image in a public field that ImageDataFactory reads.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Interfaces.Wave3D.Tools;
using System.Collections.Generic;

namespace Sympholight.PropertyEditor.LayoutModel
{
    public class FixtureSelectionObjectImage : FixtureSelectionObject
    {
        #region Methods (1) 

        // Public Methods (1) 

        public FixtureSelectionObjectImage(Layout layout, IList<int> itemIndices, bool isGeneric,
            ICommandManager undoRedoMngr, ISceneToolManager sceneToolManager,
            CommandManager.FocusDelegate focus, LayoutImage image)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, sceneToolManager, focus, null)
        {
            // May be null; ImageDataFactory then returns no properties for this selection.
            Image = image;
        }

        #endregion Methods 

        #region Fields (1) 

        // Public Fields (1) 

        public LayoutImage Image;

        #endregion Fields 
    }
}
