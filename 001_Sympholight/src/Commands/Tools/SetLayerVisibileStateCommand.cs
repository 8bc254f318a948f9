/*
 * Shows or hides a layout layer and updates the 3D selection to match, in the same way the lock
 * command does. Execute sets visibility and walks parent links up to the LayoutLayerRoot. It
 * switches to that root's layout when another one is selected, then selects a filtered set of
 * devices through a SelectDevicesCommand. Undo restores the inverse visibility and undoes the two
 * selection commands, device selection first.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Commands.Layouts;
using Sympholight.Editor;
using Sympholight.Wave3D.LayoutLayers;
using System;
using System.Collections.Generic;

namespace Sympholight.Commands.Tools
{
    public class SetLayerVisibileStateCommand : AbstractCommand
    {
        private readonly Guid _layerGuid;
        private readonly bool _newVisibleState;
        private readonly ISelectionManager _selectionManager;
        private readonly ILayoutLayerManager _layerManager;
        private readonly LayoutEditor _layoutEditor;
        private SelectDevicesCommand _layerSelectionCommand;
        private LayoutSelectionCommand _layoutSelectionCommand;

        public SetLayerVisibileStateCommand(ILayoutLayerElement layoutLayer, bool state,
            ISelectionManager selectionManager,
            LayoutEditor layoutEditor, CommandManager.FocusDelegate focus) : base(focus)
        {
            _layerGuid = layoutLayer.ID;
            _newVisibleState = state;
            _selectionManager = selectionManager;
            _layoutEditor = layoutEditor;
            _layerManager = layoutLayer.LayoutLayerManager;
        }

        protected override void ExecuteCore()
        {
            ILayoutLayerElement layer = _layerManager.GetLayer(_layerGuid);
            // Execute and undo both stop without any change when the layer ID no longer resolves.
            if (layer == null)
                return;
            layer.Visible = _newVisibleState ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden;

            ILayoutLayer rootLayer = layer.Parent;
            while (!(rootLayer is LayoutLayerRoot) && rootLayer != null)
            {
                rootLayer = rootLayer.Parent;
            }

            if (rootLayer != null)
            {
                Layout layout = ((LayoutLayerRoot)rootLayer).Layout;
                if (_selectionManager.SelectedLayout != layout)
                {
                    // Recorded so undo can return to the layout that was selected before; it stays
                    // null when the layout was already selected.
                    _layoutSelectionCommand = new LayoutSelectionCommand(_layoutEditor, _selectionManager, layout, null);
                    _layoutSelectionCommand.Execute();
                }

                Guid[] guids;
                // Hiding reselects the current 3D selection. Showing selects the layer's GUIDs if
                // it is an ILayoutLayer, and otherwise only its own ID.
                if (!_newVisibleState)
                {
                    List<Guid> list = new List<Guid>();
                    for (int i = 0; i < _selectionManager.Control3DSelection.Count; i++)
                    {
                        Tuple<int, LayoutElement> item = _selectionManager.Control3DSelection[i];
                        list.Add(item.Item2.Id);
                    }

                    guids = list.ToArray();
                }
                else
                {
                    if (!(layer is ILayoutLayer l))
                    {
                        guids = new[] { layer.ID };
                    }
                    else
                    {
                        guids = l.GetGuids();
                    }
                }

                // The layer manager filters the IDs before the device selection command is built.
                var layers = _layerManager.FilterSelection(guids);
                _layerSelectionCommand = new SelectDevicesCommand(layers, layout, _selectionManager, focus: null);
                _layerSelectionCommand.Execute();
            }
        }

        protected override void UnExecuteCore()
        {
            ILayoutLayerElement layer = _layerManager.GetLayer(_layerGuid);
            if (layer == null)
                return;
            // Sets the opposite of the requested state, not a recorded earlier one.
            layer.Visible = !_newVisibleState ? LayoutLayerVisible.Visible : LayoutLayerVisible.Hidden;

            _layerSelectionCommand?.UnExecute();
            _layoutSelectionCommand?.UnExecute();
        }
    }
}
