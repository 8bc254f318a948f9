/*
 * Overwrites chosen positions in the elements collection of the edited scene's edit clone, keeping
 * the prior values for undo. The old values are read in the constructor, so the command must be
 * built before the change is applied. Execute and undo first call PrepareCommand, which brings the
 * editor back to this command's scene and adopts the manager's current model. They then write new
 * or old values by index and refresh the affected effects. Consecutive commands with the same
 * channel and index list merge into one undo step.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Contracts.Internal.Rendering;
using Sympholight.Commands;
using Sympholight.ContentTab.Scenes;
using SympholightCore.Arrangement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Studio
{
    /// <summary>
    /// A command object of this type modifies elements of the effect collection of the edited scene.
    /// </summary>
    internal sealed class ModifyCollectionCommand<T> : AbstractCommand
    {
        /// <summary>
        /// Used only when deciding whether to merge.
        /// </summary>
        readonly ChannelType _channel;
        /// <summary>
        /// Parallel to _newValues and _oldValues: entry k of each list belongs to index k here.
        /// </summary>
        private readonly List<Int32> _changedItemIndices;

        private SceneModelBase _editor;
        private List<T> _newValues;
        private readonly List<T> _oldValues;

        public ModifyCollectionCommand(SceneModelBase editor, List<Int32> changedItemIndices, List<T> newValues, ChannelType channel)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            this._editor = editor;
            this._channel = channel;
            this._changedItemIndices = changedItemIndices;
            this._newValues = newValues;
            // Depends on _editor and _changedItemIndices being assigned above.
            this._oldValues = GetValues();
        }

        /// <summary>
        /// Merges when the channels match and this command's indices, passed through a HashSet,
        /// equal the following command's list in sequence. For example, [2, 5] merges with [2, 5].
        /// </summary>
        public override Boolean TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as ModifyCollectionCommand<T>;
            if (command != null)
            {
                var oldIndices = new HashSet<Int32>(_changedItemIndices);
                if (command._channel == this._channel
                    && System.Linq.Enumerable.SequenceEqual(oldIndices, command._changedItemIndices))
                {
                    // Only the new values are taken over; _oldValues stays from the first command,
                    // so one undo reverts the whole merged series.
                    this._newValues = command._newValues;
                    return true;
                }
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            PrepareCommand();
            if (this._changedItemIndices != null)
            {
                SetValues(this._changedItemIndices, this._newValues);
                this._editor.RefreshEffects(this._changedItemIndices);
            }
        }

        protected override void UnExecuteCore()
        {
            PrepareCommand();
            if (this._changedItemIndices != null)
            {
                SetValues(this._changedItemIndices, this._oldValues);
                this._editor.RefreshEffects(this._changedItemIndices);
            }
        }

        // Ensures that command data is consistent
        private void PrepareCommand()
        {
            // The manager may have replaced its SceneModelBase since this command was created.
            SceneModelManager editor = this._editor.Editor;

            // Ensure that command works on the correct group
            if (editor.SceneModel != this._editor)
            {
                // If editor switched to different group, then switch back!
                if (editor.SceneModel?.Scene != this._editor.Scene)
                {
                    editor.CurrentScene = this._editor.Scene;
                }

                // Afterwards _editor may be a different instance than the one passed to the
                // constructor.
                this._editor = editor.SceneModel;
            }
        }

        /// <summary>
        /// Copies the elements, overwrites them pairwise and assigns a new CollectionPropertyValue.
        /// For example, [a, b, c] with indices [0, 2] and values [x, y] becomes [x, b, y]. IsDirty
        /// is set even when the property is not a CollectionPropertyValue&lt;T&gt;.
        /// </summary>
        void SetValues(List<Int32> indices, List<T> values)
        {
            var editedClone = _editor.Scene.GetCloneForEdit(_editor.PreviewContent);
            var property = editedClone.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty);

            var cpv = property.Value as CollectionPropertyValue<T>;
            if (cpv != null)
            {
                var elementList = new List<T>(cpv.Elements);
                var listCount = indices.Count;
                for (Int32 k = 0; k < listCount; ++k)
                {
                    var index = indices[k];
                    var value = values[k];
                    elementList[index] = value;
                }
                property.Value = new CollectionPropertyValue<T>(elementList);
            }
            _editor.IsDirty = true;
        }

        /// <summary>
        /// Returns an empty list when the property value is not a CollectionPropertyValue&lt;T&gt;.
        /// </summary>
        List<T> GetValues()
        {
            List<T> list = new List<T>();
            var cpv = _editor.Scene.GetCloneForEdit(_editor.PreviewContent).FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty).Value as CollectionPropertyValue<T>;
            if (cpv != null)
            {
                foreach (var i in _changedItemIndices)
                {
                    list.Add(cpv.Elements[i]);
                }
            }
            return list;
        }
    }
}
