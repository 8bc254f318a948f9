using System;

namespace Sympholight.Interfaces.Wave3D.Config
{
    /// <summary>
    /// Interface for Wave3d Canvas editors configurations.
    /// </summary>
    public interface IWaveEditorsConfig : IDisposable
    {
        /// <summary>
        /// Wave3d Canvas address editor instance.
        /// </summary>
        Editor.AddressEditor AddressEditor { get; set; }

        /// <summary>
        /// Wave3d Canvas command manager instance.
        /// </summary>
        Commands.ICommandManager CommandManager { get; set; }

        /// <summary>
        /// Wave3d Canvas content selection instance.
        /// </summary>
        ISelectionManager ContentSelectionManager { get; set; }

        /// <summary>
        /// Wave3d Canvas layout editor instance.
        /// </summary>
        Editor.LayoutEditor LayoutEditor { get; set; }

        /// <summary>
        /// Wave3d Canvas layout layers manager instance.
        /// </summary>
        Sympholight.Wave3D.LayoutLayers.ILayoutLayerManager LayoutLayerManager { get; set; }

        /// <summary>
        /// Wave3d Canvas layout manager instance.
        /// </summary>
        Torverex.OldRenderEngine.LayoutManager LayoutManager { get; set; }

        /// <summary>
        /// Wave3d Canvas scene tool manager instance.
        /// </summary>
        Tools.ISceneToolManager SceneToolManager { get; set; }

        /// <summary>
        /// Wave3d Canvas selection3d manager instance.
        /// </summary>
        Tools.ISelection3DManager Selection3DManager { get; set; }

        /// <summary>
        /// Wave3d Canvas selection3d merger instance.
        /// </summary>
        Sympholight.Wave3D.Tools.ISelection3DMerger Selection3DMerger { get; set; }

        /// <summary>
        /// Wave3d Canvas selection manager instance.
        /// </summary>
        ISelectionManager SelectionManager { get; set; }

        /// <summary>
        /// Wave3d Canvas show file manager instance.
        /// </summary>
        Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager ShowFileManager { get; set; }

        /// <summary>
        /// Wave3d Canvas time line editor instance.
        /// </summary>
        Timeline.Control.TimelineCloneEditor TimeLineEditor { get; set; }

        /// <summary>
        /// Wave3d Canvas clipboard for wave3d.
        /// </summary>
        Sympholight.Wave3D.Wave3DClipboard Wave3DClipboard { get; set; }

        /// <summary>
        /// Wave3d Canvas AddressEditor instance changed event handler.
        /// </summary>
        event EventHandler AddressEditorChanged;

        /// <summary>
        /// Wave3d Canvas command manager instance changed event handler.
        /// </summary>
        event EventHandler CommandManagerChanged;

        /// <summary>
        /// Wave3d Canvas content selection manager instance changed event handler.
        /// </summary>
        event EventHandler ContentSelectionManagerChanged;

        /// <summary>
        /// Wave3d Canvas layout editor instance changed event handler.
        /// </summary>
        event EventHandler LayoutEditorChanged;

        /// <summary>
        /// Wave3d Canvas layout layers manager instance changed event handler.
        /// </summary>
        event EventHandler LayoutLayerManagerChanged;

        /// <summary>
        /// Wave3d Canvas layout manager instance changed event handler.
        /// </summary>
        event EventHandler LayoutManagerChanged;

        /// <summary>
        /// Wave3d Canvas scene tool manager instance changed event handler.
        /// </summary>
        event EventHandler SceneToolManagerChanged;

        /// <summary>
        /// Wave3d Canvas selection3d manager instance changed event handler.
        /// </summary>
        event EventHandler Selection3DManagerChanged;

        /// <summary>
        /// Wave3d Canvas selection3d merger instance changed event handler.
        /// </summary>
        event EventHandler Selection3DMergerChanged;

        /// <summary>
        /// Wave3d Canvas selection manager instance changed event handler.
        /// </summary>
        event EventHandler SelectionManagerChanged;

        /// <summary>
        /// Wave3d Canvas show file manager instance changed event handler.
        /// </summary>
        event EventHandler ShowFileManagerChanged;

        /// <summary>
        /// Wave3d Canvas wave3d clipboard instance changed event handler.
        /// </summary>
        event EventHandler Wave3DClipboardChanged;
    }
}
