/*
 * Undoable command that places a set of stored fixture placements into one layout and takes them
 * out again on undo. Execute looks the layout up by its ID, builds one LayoutItem for each stored
 * item by resolving its device through the system model, adds them all in a single AddItems call
 * and keeps the indices that call returns. Undo removes exactly those indices. If the layout or
 * any device cannot be found, nothing is added and the indices stay null, which also blocks undo.
 */
namespace Sympholight.Commands.Layouts
{
    using System;

    using SympholightCore.Arrangement;
    using SympholightCore.ShowManagement.Persistence.LayoutModel;
    using Torverex.Devices.Arrangement;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.OldRenderEngine;

    using Sympholight.Commands;
    using Sympholight.Properties;
    
    public sealed class AddFixturesToLayoutCommand : AbstractCommand
    {
        private readonly LayoutManager _layoutManager;
        private readonly LayoutModel _layoutModel;

        private readonly PersistentLayoutItem[] _itemInformation;
        private readonly ISystemModel _systemModel;
        private readonly Guid _groupId;

        /// <summary>
        /// Only the ID is kept, so execute and undo each fetch whatever Layout instance the model
        /// holds for it at that moment; if none exists, both return without doing anything.
        /// </summary>
        private readonly Guid _layoutId;

        private LayoutElement[] _layoutElements;
        /// <summary>
        /// Indices returned by AddItems; null before a successful execute or after an aborted one,
        /// and CoreCanUnExecute relies on that.
        /// </summary>
        private int[] _elementIndices;

        public AddFixturesToLayoutCommand(LayoutManager layoutManager, Layout layout, PersistentLayoutItem[] itemInformation, ISystemModel systemModel, Guid groupId, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._layoutManager = layoutManager;
            this._layoutId = layout.ID;
            this._itemInformation = itemInformation;
            this._systemModel = systemModel;
            this._groupId = groupId;

            this._layoutModel = this._layoutManager.LayoutModel;
        }

        protected override void ExecuteCore()
        {
            Layout modelLayout = this._layoutModel.GetLayout(this._layoutId);
            if (modelLayout == null)
              return;

            // Rebuilt on every execute, so a redo creates new LayoutItem instances instead of
            // re-adding the earlier ones.
            this._layoutElements = new LayoutElement[this._itemInformation.Length];
            for (int i = 0; i < this._layoutElements.Length; i++)
            {
                PersistentLayoutItem persItem = this._itemInformation[i];
                ISystemDevice device = this._systemModel.GetDevice(persItem.Device);
                if (device != null)
                {
                    this._layoutElements[i] = new LayoutItem(device, modelLayout, persItem.PosX, persItem.PosY, persItem.PosZ, persItem.Pan, persItem.Tilt, persItem.Roll, persItem.ScaleX, persItem.ScaleY, persItem.ScaleZ);
                }
                else
                {
                    // One unresolved device cancels the whole add; clearing the indices keeps undo
                    // from removing anything for this run.
                    this._elementIndices = null;
                    return;
                }
            }

            this._elementIndices = modelLayout.AddItems(true, this._layoutElements);
            // The items also join the layout group the canvas shows, if any.
            modelLayout.GetGroupByGuid(this._groupId)?.Add(this._elementIndices);
        }

        protected override void UnExecuteCore()
        {
            Layout modelLayout = this._layoutModel.GetLayout(this._layoutId);
            // Undo does nothing when execute was aborted or the layout no longer exists.
            if (modelLayout == null || this._elementIndices == null)
                return;

            modelLayout.RemoveItems(this._elementIndices);
            modelLayout = null;
        }

        protected override bool CoreCanExecute()
        {
            return true;
        }

        protected override bool CoreCanUnExecute()
        {
            return this._elementIndices != null;
        }

        public override string GetUndoDescription()
        {
            return Resources.AssociateLayoutUndoString;
        }

        public override string GetRedoDescription()
        {
            return Resources.AssociateLayoutRedoString;
        }
    }
}
