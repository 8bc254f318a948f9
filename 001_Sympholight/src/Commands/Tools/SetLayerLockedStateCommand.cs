/*
 * Locks or unlocks a layout layer and adjusts the 3D selection to match. Execute sets the lock and
 * walks parent links to the layer's root. It selects that root's layout if it is not already
 * selected, then runs a device selection command. Both selection commands are kept so undo can
 * reverse them. Undo sets the opposite lock state, then undoes the device selection before the
 * layout selection.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Commands.Layouts;
using Sympholight.Editor;
using Sympholight.Wave3D.LayoutLayers;
using System;
using System.Collections.Generic;

namespace Sympholight.Commands.Tools
{
    public class SetLayerLockedStateCommand : AbstractCommand
    {
        private readonly Guid _layerGuid;
        private readonly bool _newLockState;
        private readonly ISelectionManager _selectionManager;
        private readonly LayoutEditor _layoutEditor;
        private readonly ILayoutLayerManager _layerManager;
        /// <summary>
        /// Set during execute; it stays null when no root layer is found, which the
        /// null-conditional calls in undo allow for.
        /// </summary>
        private SelectDevicesCommand _layerSelectionCommand;
        /// <summary>
        /// Created only when the layer's layout differs from the currently selected one.
        /// </summary>
        private LayoutSelectionCommand _layoutSelectionCommand;

        public SetLayerLockedStateCommand(ILayoutLayerElement layer, bool state, ISelectionManager selectionManager,
            LayoutEditor layoutEditor, CommandManager.FocusDelegate focus) : base(focus)
        {
            _layerGuid = layer.ID;
            _newLockState = state;
            _selectionManager = selectionManager;
            _layoutEditor = layoutEditor;
            _layerManager = layer.LayoutLayerManager;
        }

        protected override void ExecuteCore()
        {
            ILayoutLayerElement layer = _layerManager.GetLayer(_layerGuid);
            layer.Locked = _newLockState ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked;

            ILayoutLayer rootLayer = layer.Parent;
            // Climbs until a LayoutLayerRoot or the top of the chain is reached; without a root
            // the lock is still set, but the selection is left alone.
            while (!(rootLayer is LayoutLayerRoot) && rootLayer != null)
            {
                rootLayer = rootLayer.Parent;
            }

            if (rootLayer != null)
            {
                Layout layout = ((LayoutLayerRoot)rootLayer).Layout;
                if (_selectionManager.SelectedLayout != layout)
                {
                    _layoutSelectionCommand = new LayoutSelectionCommand(_layoutEditor, _selectionManager, layout, null);
                    _layoutSelectionCommand.Execute();
                }

                Guid[] guids;
                // Locking reselects the devices already in the 3D selection. Unlocking selects the
                // layer's own elements: its GUIDs for an ILayoutLayer, its elements for a group,
                // and otherwise just its own ID.
                if (_newLockState)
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
                    if (layer is ILayoutLayer l)
                    {
                        guids = l.GetGuids();
                    }
                    else if (layer is LayoutLayerGroup ll)
                    {
                        guids = ll.GetElements();
                    }
                    else
                    {
                        guids = new Guid[1];
                        guids[0] = layer.ID;
                    }
                }

                // The candidate IDs pass through the layer manager's filter before they are
                // selected.
                var layers = _layerManager.FilterSelection(guids);
                _layerSelectionCommand = new SelectDevicesCommand(layers, layout, _selectionManager, focus: null);
                _layerSelectionCommand.Execute();
            }
        }

        protected override void UnExecuteCore()
        {
            ILayoutLayerElement layer = _layerManager.GetLayer(_layerGuid);
            // Undo writes the inverse of the requested state rather than a saved earlier state.
            layer.Locked = !_newLockState ? LayoutLayerAccess.Locked : LayoutLayerAccess.Unlocked;

            _layerSelectionCommand?.UnExecute();
            _layoutSelectionCommand?.UnExecute();
        }
    }
}
