/*
 * Toggles left, right or both-side anchoring of one timeline item, both as flags on the layout
 * item and as anchors on its effect view model. Execute applies the add or remove chosen at
 * construction and undo applies the reverse, both through ExecuteCoreL. Each call finds the item
 * again by its stored ID and does nothing if it is gone. Every right anchor is set against the
 * effect of the item two levels up in the tree, its parent's parent cast to TimelineLayoutItem.
 */
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using System;

namespace Sympholight.Commands.Timeline
{
    public class ChangeAnchoringCommand : AbstractCommand
    {
        private readonly TimeLineEditor _editor;
        private readonly Guid _layoutItemId;
        private readonly Side _changedSide;
        private readonly bool _isAddOperation;

        /// <summary>
        /// Only the editor and the item ID are kept from the view model, not the item itself, so
        /// every call resolves the item afresh.
        /// </summary>
        public ChangeAnchoringCommand(ItemVM itemContext, Side side, bool isAddOperation, CommandManager.FocusDelegate focus) : base(focus)
        {
            _editor = itemContext.ItemModel.Editor;
            _layoutItemId = itemContext.ItemModel.ID;
            _changedSide = side;
            _isAddOperation = isAddOperation;
        }

        protected override void ExecuteCore()
        {
            var trackItem = _editor.FindTreeItemFromTimeline(_layoutItemId) as TimelineLayoutItem;
            bool doAction = _isAddOperation;
            if (trackItem != null) { ExecuteCoreL(trackItem, doAction); }
        }

        protected override void UnExecuteCore()
        {
            var trackItem = _editor.FindTreeItemFromTimeline(_layoutItemId) as TimelineLayoutItem;
            // Undo inverts the stored operation, so undoing an add removes the anchor and undoing
            // a remove restores it.
            bool doAction = !_isAddOperation;
            if (trackItem != null) { ExecuteCoreL(trackItem, doAction); }
        }

        public enum Side { Left, Right, Both }

        /// <summary>
        /// The flags are set first and the effect's anchors are then rebuilt to match them; for
        /// Both, the two flags both become equal to doAction.
        /// </summary>
        private void ExecuteCoreL(TimelineLayoutItem trackItem, bool doAction)
        {
            switch (_changedSide)
            {
                case Side.Both:
                    trackItem.IsAnchoredLeft = doAction;
                    trackItem.IsAnchoredRight = doAction;
                    if (doAction)
                    {
                        trackItem.ItemViewModel.EffectItem.AnchorLeft();
                        var parentEffects = ((TimelineLayoutItem)trackItem.Parent.Parent).ItemViewModel.EffectItem;
                        trackItem.ItemViewModel.EffectItem.AnchorRight(parentEffects);
                    }
                    else
                    {
                        // Removing both sides drops all anchors on the effect and clears both
                        // flags.
                        trackItem.ItemViewModel.EffectItem.LoseAnchors();
                    }
                    break;
                case Side.Left:
                    trackItem.IsAnchoredLeft = doAction;
                    if (doAction)
                    {
                        trackItem.ItemViewModel.EffectItem.AnchorLeft();
                    }
                    else
                    {
                        // LoseAnchors drops every anchor, so the right anchor is rebuilt when the
                        // right flag is still set; an item anchored on both sides that loses only
                        // its left side keeps its right anchor.
                        trackItem.ItemViewModel.EffectItem.LoseAnchors();
                        if (trackItem.IsAnchoredRight)
                        {
                            var parentEffects = ((TimelineLayoutItem)trackItem.Parent.Parent).ItemViewModel.EffectItem;
                            trackItem.ItemViewModel.EffectItem.AnchorRight(parentEffects);
                        }
                    }
                    break;
                case Side.Right:
                    trackItem.IsAnchoredRight = doAction;
                    if (doAction)
                    {
                        var parentEffects = ((TimelineLayoutItem)trackItem.Parent.Parent).ItemViewModel.EffectItem;
                        trackItem.ItemViewModel.EffectItem.AnchorRight(parentEffects);
                    }
                    else
                    {
                        // This mirrors the left case: after all anchors are dropped, the left
                        // anchor is put back if the item is still anchored left.
                        trackItem.ItemViewModel.EffectItem.LoseAnchors();
                        if (trackItem.IsAnchoredLeft)
                        {
                            trackItem.ItemViewModel.EffectItem.AnchorLeft();
                        }
                    }
                    break;
            }
        }
    }
}
