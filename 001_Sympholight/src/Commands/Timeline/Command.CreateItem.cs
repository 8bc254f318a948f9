using log4net;
using System;
using System.Diagnostics.CodeAnalysis;
using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using ItemVM = Sympholight.Timeline.Control.TimelineVM.ItemVM;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Undoable creation of a timeline item; undo hands its state to RemoveItemFromTimeline, which
    /// may fill _itemModelCopy so redo can rebuild the same item.
    /// </summary>
    public class CreateItemCommand : BasicItemCommand
    {
        private readonly Guid _trackVMGuid;

        /// <summary>
        /// Item model that contains the properties of the item to be created.
        /// </summary>
        private TimelineLayoutItem _itemModel;

        private readonly long _start;
        private readonly long _length;

        /// <summary>
        /// The guid of the track the effect was created in.
        /// </summary>
        private Guid _trackGuid;

        /// <summary>
        /// The item might be copied into a PersistentTimelineLayoutItem, in order to be released. This is done to
        /// be able to re-create identical items when releasing and re-creating the track again.
        /// </summary>
        private PersistentTimelineLayoutItem _itemModelCopy;

        /// <summary>
        /// This item does not need to be released because _content is the same object as Track.Parent.ContentObject.
        /// </summary>
        private DesignTimeContentObject _content;
        private DesignTimeContentObject _original;
        private DesignTimeContentObject _originalBlend;

        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
        public CreateItemCommand(ItemVM itemVM, Guid trackGuid, DesignTimeContent designTimeContent, RuntimeContent runtime, Sympholight.Timeline.Control.TimeLineEditor editor, CommandManager.FocusDelegate focus, DesignTimeContentObject original = null, DesignTimeContentObject originalBlend = null)
            : base(editor, designTimeContent, runtime, focus)
        {
            _itemModel = itemVM.ItemModel;

            var trackModel = _itemModel.Parent as TimelineLayoutTrack;

            _start = itemVM.Start;
            _length = itemVM.Length;

            // When the item shares the track's content ID, the track's background object is the
            // item content, so it is that object that gains a reference instead of the item's own
            // content and fades.
            if (trackModel != null && trackModel.ContentID == _itemModel.ContentID)
            {
                var backgroundProp = trackModel.Content.FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground);
                // The cast throws if the background property holds no DesignTimeContentObject, so
                // a track whose content ID matches must carry a background object.
                var background = (DesignTimeContentObject)backgroundProp.Value;
                background.AddReference();
                _content = background;
            }
            else
            {
                _content = _itemModel.Content;
                // Each reference taken here keeps the content and fade configs alive while this
                // command is on the undo stack; a null content or config is simply skipped.
                _content?.AddReference();
                _itemModel.FadeInConfig?.AddReference();
                _itemModel.FadeOutConfig?.AddReference();
            }

            _trackVMGuid = trackGuid;
            _original = original;
            _originalBlend = originalBlend;
        }

        /// <summary>
        /// Replaces the new effect's blend mode with the class EffectUtils picks from both blend
        /// mode types; nothing changes if either effect has no blend mode object or no class is
        /// found.
        /// </summary>
        private void UpdateBlendmode(DesignTimeContentObject NewEffect, DesignTimeContentObject original)
        {
            var BlendMode =
            original.FindPropertyByIdentifier(BlendedEffect.PropertyNameBlendmode).Value as DesignTimeContentObject;
            var NewBlendMode =
            NewEffect.FindPropertyByIdentifier(BlendedEffect.PropertyNameBlendmode).Value as DesignTimeContentObject;
            if (BlendMode != null && NewBlendMode != null)
            {
                var newType = Torverex.Sympholight.Utils.EffectUtils.GetBasicClassFromType(BlendMode.Type, NewBlendMode.Type);
                if (newType != null)
                {
                    NewEffect.FindPropertyByIdentifier(BlendedEffect.PropertyNameBlendmode).Value =
                    NewEffect.Owner.CreateObject(newType);
                }
            }
        }

        protected override void ExecuteCore()
        {
            if (_itemModelCopy != null)
            {
                // Redo: the item removed on undo is rebuilt from its saved copy.
                AddItemToTimeline(_trackVMGuid, _itemModelCopy);
                return;
            }

            if (!(_editor.FindTreeItemFromTimeline(_trackVMGuid) is TimelineLayoutTrack track))
            {
                return;
            }

            // A pasted item keeps the blend mode of the effect it was copied from.
            if (_originalBlend != null && _itemModel.Content?.GetNestedEffect(BlendedEffect.Class) is DesignTimeContentObject blend)
            {
                UpdateBlendmode(blend, _originalBlend);
            }

            _itemModel.SetTimes(_start, _length, _itemModel.Offset);
            _editor.AddGroupToTimeline(_itemModel, track);
            _editor.UpdateScrollRange();
            // Undo removes the item by its ID and saves it into the copy (an ID set), for redo.
            _trackGuid = _itemModel.ID;
            _itemModelCopy = new PersistentTimelineLayoutItem { ID = _itemModel.ID };
        }

        protected override void UnExecuteCore()
        {
            RemoveItemFromTimeline(_trackVMGuid, _trackGuid, ref _itemModelCopy);
        }

        protected override bool CoreCanExecute()
        {
            // An empty track guid always passes; otherwise the track must still resolve to a
            // TimelineLayoutTrack in the editor.
            return _trackVMGuid == Guid.Empty || (_editor.FindTreeItemFromTimeline(_trackVMGuid) as TimelineLayoutTrack) != null;
        }
    }
}
