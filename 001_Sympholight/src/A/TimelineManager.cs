/*
 * Turns edits made in the timeline view into undoable commands on the editor's undo/redo manager.
 * Subscribe attaches handlers to the view's manipulation, item and layer-deletion events. A drag
 * opens one transaction at its start, and item events collect the moved and deleted items while
 * that transaction is open. When the drag ends, the collected items are recorded and the
 * transaction is committed; a rollback cancels it instead. Other item events (adding, replacing,
 * removing, anchoring, drops from the libraries) record their commands at once, mostly in a
 * transaction of their own, so one user action undoes as one step. Deleting a layer removes its
 * track with its items, an animation, or the tracks held by a sub-layer.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using log4net;
using Sympholight.Commands.Content;
using Sympholight.Commands.Timeline;
using Sympholight.Commands.Transaction;
using Sympholight.Timeline;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace A
{
    internal sealed class TimelineManager
    {
        private readonly TimeLineEditor             editor;
        private readonly TimelineViewModel                         viewHost;
        private readonly DesignTimeContent          designTimeContent;
        private readonly RuntimeContent             runtimeContent;

        private readonly ILog                       log = LogManager.GetLogger(MF.IQ(4123), MF.IQ(88557));

        /// <summary>
        /// Non-null only from OnStartManipulation until that manipulation ends or is rolled back;
        /// OnItemEvent collects position changes and deletions only while it is set.
        /// </summary>
        private ITransaction currentTransaction;
        /// <summary>
        /// The items the view moved, resized or dropped, and those it deleted, while a manipulation
        /// is open: the view reports every step of a drag, so the edit is recorded once, when the
        /// manipulation ends.
        /// </summary>
        private readonly List<IItemContent> editedItems = new List<IItemContent>();
        private readonly List<IItemContent> deletedItems = new List<IItemContent>();
        /// <summary>
        /// True while the handlers are attached; Subscribe and Unsubscribe check it, so repeated
        /// calls neither attach a handler twice nor detach one that is not attached.
        /// </summary>
        private bool _invalidOnInitialization = false;

        public TimelineManager(TimeLineEditor editor, TimelineViewModel viewHost, DesignTimeContent designTimeContent, RuntimeContent runtimeContent)
        {
            this.editor = editor;   this.viewHost = viewHost;   this.designTimeContent = designTimeContent;   this.runtimeContent = runtimeContent;
        }
        public void Subscribe()
        {
            if (!_invalidOnInitialization)
            {
                viewHost.TimelineView.StartManipulation += OnStartManipulation;
                viewHost.TimelineView.EndManipulation += OnEndManipulation;
                viewHost.TimelineView.RollBackManipulation += OnRollBackManipulation;
                viewHost.TimelineView.ItemEvent += OnItemEvent;
                viewHost.TimelineView.DeletedLayer += OnDeletedLayer;
                _invalidOnInitialization = true;
            }
        }
        public void Unsubscribe()
        {
            if (_invalidOnInitialization)
            {
                _invalidOnInitialization = false;

                viewHost.TimelineView.StartManipulation -= OnStartManipulation;
                viewHost.TimelineView.EndManipulation -= OnEndManipulation;
                viewHost.TimelineView.RollBackManipulation -= OnRollBackManipulation;
                viewHost.TimelineView.ItemEvent -= OnItemEvent;
                viewHost.TimelineView.DeletedLayer -= OnDeletedLayer;
            }
        }
        /// <summary>
        /// Called when the view abandons a drag: the open transaction is cancelled, track
        /// visibility is applied again, and the collected items are dropped, so the next
        /// manipulation starts with empty lists.
        /// </summary>
        private void OnRollBackManipulation()
        {
            editor.UndoRedoManager.CancelTransaction(currentTransaction);
            editor.ApplyTrackVisibility();
            currentTransaction = null;
            editedItems.Clear();
            deletedItems.Clear();
        }

        private void OnStartManipulation()
        {
            // A transaction that is already open is kept, so a second start report before the end
            // does not open another one.
            if (currentTransaction == null)
            {
                currentTransaction = editor.UndoRedoManager.StartTransaction();
            }
        }

        private void OnEndManipulation()
        {
            // Without an open transaction, as after a rollback, the end report records nothing.
            if (currentTransaction != null)
            {
                ITransaction transaction = currentTransaction;
                // Cleared first, so that the view changes made by the recorded commands are not
                // taken for edits.
                currentTransaction = null;
                // The collected edits are recorded before the manipulation's transaction is
                // committed, so they are committed with it and undo as one step.
                RecordManipulation();
                editor.UndoRedoManager.CommitTransaction(transaction);
            }
        }

        /// <summary>
        /// Removes whatever the deleted view layer stands for, chosen by its context: a track with
        /// all its items in one transaction, an animation, or, for a sub-layer, each track layer it
        /// holds, handled by calling this method once per track item.
        /// </summary>
        private void OnDeletedLayer(TimelineLayer tl)
        {
            // Nothing is done without a layer or without a current sequence layout.
            if (tl != null && editor.CurrentSequenceLayout != null)
            {
                if (tl.Context is TrackVM tlTrack)
                {
                    try
                    {
                        ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                        // The items are removed before their track, in the same transaction, so
                        // one undo brings back the track together with its items; unlike the track
                        // removal, the item removals get no focus callback.
                        foreach (TimelineLayoutObject tlo in tlTrack.TrackModel.Children)
                        {
                            if (tlo is TimelineLayoutItem item)
                            {
                                editor.UndoRedoManager.RecordCommand(new RemoveItemCommand(item.ItemViewModel, editor, designTimeContent, runtimeContent, null));
                            }
                        }
                        editor.UndoRedoManager.RecordCommand(new RemoveTrackCommand(tlTrack, editor, editor.SetFocus));

                        editor.UndoRedoManager.CommitTransaction(transaction);
                    }
                    catch (Exception ex)
                    {
                        log.Error(MF.IQ(98688), ex);
                    }
                }
                else if (tl.Context is AnimationVM vm)
                {
                    AnimationVM anim = vm;

                    this.RemoveAnimation(anim);
                }
                else if (tl is TimelineSubLayer)
                {
                    // Only track items lead anywhere here; each one's layer goes through this
                    // method again, so a sub-layer nested in a sub-layer is handled the same way.
                    foreach (TimelineBaseItem item in tl.Items)
                    {
                        if (item is TimelineTrackItem trackItem)
                        {
                            OnDeletedLayer((TimelineLayer)trackItem.Layer);
                        }
                    }
                }
            }
        }

        private void OnItemEvent(EffectItemChangedEventArgs itemEvent)
        {
            if (itemEvent.Items == null)
            {
                log.Error(MF.IQ(98767));  // sollte nicht auftreten
                return;
            }

            // Events that arrive while the undo/redo manager is executing a command are ignored,
            // so view updates caused by those commands are not recorded a second time.
            if (editor.UndoRedoManager.CommandIsExecuting)
            {
                return;
            }

            editor.DisableModifiedFlagMonitoring();

            // The last argument passed to AddItem picks the destination: 0 places the item in the
            // event's layer itself, -1 (AddItemAbove) and 1 (AddItemBelow) place it in a new track
            // created beside that layer.
            switch (itemEvent.Action)
            {
                case EffectItemChangedAction.MoveItem:
                    MoveItems(itemEvent.Items);
                    break;

                case EffectItemChangedAction.AddItem:
                    AddItem(itemEvent.LayerVM, itemEvent.Items, 0);
                    break;

                case EffectItemChangedAction.AddItemAbove:
                    AddItem(itemEvent.LayerVM, itemEvent.Items, -1);
                    break;

                case EffectItemChangedAction.AddItemBelow:
                    AddItem(itemEvent.LayerVM, itemEvent.Items, 1);
                    break;

                case EffectItemChangedAction.ReplaceItem:
                    ReplaceItem(itemEvent.Items, itemEvent.ReplaceItem, itemEvent.LayerVM);
                    break;

                case EffectItemChangedAction.RemoveItem:
                    RemoveItems(itemEvent.Items);
                    break;

                case EffectItemChangedAction.AnchorItemLeft:
                    AnchorItemsLeft(itemEvent.Items);
                    break;

                case EffectItemChangedAction.AnchorItemRight:
                    AnchorItemsRight(itemEvent.Items);
                    break;

                case EffectItemChangedAction.RemoveAnchors:
                    RemoveAnchors(itemEvent.Items);
                    break;

                // The view's drop actions: an item dragged in from the libraries is created where
                // it was dropped (over an item, above or below a track, or in the track).
                case EffectItemChangedAction.Move when itemEvent.ReplaceItem != null && IsNewItem(itemEvent):
                    ReplaceItem(itemEvent.Items, itemEvent.ReplaceItem, itemEvent.LayerVM);
                    break;

                // A Move, MoveUpSwitch or MoveDownSwitch whose guard fails matches no other case,
                // and the event is ignored.
                case EffectItemChangedAction.MoveUpSwitch when IsNewItem(itemEvent):
                    AddItem(itemEvent.LayerVM, itemEvent.Items, -1);
                    break;

                case EffectItemChangedAction.MoveDownSwitch when IsNewItem(itemEvent):
                    AddItem(itemEvent.LayerVM, itemEvent.Items, 1);
                    break;

                // Only a drop the view placed in the track; one above or below it came as its own
                // action just before.
                case EffectItemChangedAction.Release when IsNewItem(itemEvent) && itemEvent.Items[0].EffectItem.ParentLayer != null:
                    AddItem(itemEvent.LayerVM, itemEvent.Items, 0);
                    break;

                // The guarded Release case must stay above this one: the first case whose pattern
                // and when clause match is taken, so a Release that is not a new item placed in a
                // track lands here and is collected as an edit.
                case EffectItemChangedAction.Release:
                case EffectItemChangedAction.PositionChanged:
                    // Outside a manipulation, position changes are not kept, because nothing would
                    // record them later.
                    if (currentTransaction != null)
                    {
                        editedItems.AddRange(itemEvent.Items);
                    }
                    break;

                case EffectItemChangedAction.Deleted:
                    if (currentTransaction != null)
                    {
                        // Collected deletions are removed at the end of the manipulation, and
                        // RecordManipulation does not treat them as moves.
                        deletedItems.AddRange(itemEvent.Items);
                    }
                    break;
            }

            editor.EnableModifiedFlagMonitoring();
        }

        /// <summary>
        /// An item dragged in from the libraries (its layout item is in no track yet) that fits the
        /// track it was dropped on.
        /// </summary>
        private static bool IsNewItem(EffectItemChangedEventArgs itemEvent)
        {
            // Example: a single ItemVM whose layout item has no parent, dropped on a TrackVM it
            // fits, gives true. Two items, a layout item already in a track, or a layer that is
            // not a TrackVM (the as-cast gives null, which Fits rejects) give false.
            return itemEvent.Items.Count == 1 && itemEvent.Items[0] is ItemVM itemVM && itemVM.ItemModel.Parent == null && Fits(itemVM, itemEvent.LayerVM as TrackVM);
        }

        /// <summary>
        /// Whether the track takes the item's content as it is: a group's track a sequence item of
        /// that group, the tracks of a layered effect an effect. Making other content fit (an effect
        /// into a group's sequence item, a sequence item for another group) is the drop adapter of
        /// the other version, which is not built.
        /// </summary>
        private static bool Fits(ItemVM itemVM, TrackVM target)
        {
            // isGroupItem is false when the content is null, because the == true comparison turns
            // a null result into false.
            bool isGroupItem = itemVM.Content?.Type.ContentClass.IsKindOf(ChannelGroupEffectSequenceItem.Class) == true;
            // A track without a group takes only non-group content. A group's track takes only
            // group content whose target property parses as a Guid equal to the group's ID.
            // Example: a track of group G gives true for content targeting G's ID, and false for
            // another ID or for a value that is not a Guid.
            return target != null && itemVM.Content != null && (target.Group == null ? !isGroupItem
                : isGroupItem && Guid.TryParse(itemVM.Content.GetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget), out Guid group) && group == target.Group.ID);
        }

        /// <summary>
        /// Records what the view changed during the manipulation: deleted items are removed, an
        /// item now on another track is removed from its track and created in the other one, and
        /// items whose times differ from their layout item's are moved. Where each item stands is
        /// read before any command runs, because the commands build the view again.
        /// </summary>
        private void RecordManipulation()
        {
            // Distinct collapses the repeated reports of one item into a single entry.
            List<IItemContent> deleted = deletedItems.Distinct().ToList();
            List<IItemContent> moved = new List<IItemContent>();
            List<ItemVM> changedTrack = new List<ItemVM>();
            List<CreateItemCommand> creates = new List<CreateItemCommand>();

            // Only ItemVM edits count, and an item that was also deleted is handled only as a
            // deletion.
            foreach (ItemVM itemVM in editedItems.Distinct().OfType<ItemVM>().Where(i => !deleted.Contains(i)))
            {
                // track is the track where the layout model still holds the item; target is the
                // view layer the item now sits in. The two differ only when the drag crossed
                // tracks.
                TrackVM track = (itemVM.ItemModel.Parent as TimelineLayoutTrack)?.TrackVm;
                TrackVM target = itemVM.EffectItem?.ParentLayer?.Context as TrackVM;
                TimelineLayoutItem model = itemVM.ItemModel;

                // The same track with a changed start, length or offset means a move. Example: an
                // item dragged from start 100 to 250 on its own track has itemVM.Start 250 and
                // model.Start 100, so it is moved to 250.
                if (track != null && target == track && (itemVM.Start != model.Start || itemVM.Length != model.Length || itemVM.Offset != model.Offset))
                {
                    moved.Add(itemVM);
                }
                else if (track != null && target != null && target != track && Fits(itemVM, target))
                {
                    // Made before the removal, so that it keeps the item's content alive.
                    creates.Add(new CreateItemCommand(itemVM, target.TrackModel.ID, designTimeContent, runtimeContent, editor, editor.SetFocus, null, null));
                    // An item on another track that does not fit there, or one with no track on
                    // either side, gets no command at all.
                    changedTrack.Add(itemVM);
                }
            }

            editedItems.Clear();
            deletedItems.Clear();

            // Recording order is moves, deletions, removals from the old tracks, then creations in
            // the new tracks. MoveItems and RemoveItems each open a transaction of their own while
            // the manipulation's transaction is still uncommitted.
            MoveItems(moved);
            RemoveItems(deleted);
            RemoveItems(changedTrack.ToList<IItemContent>());
            // The creations are recorded directly, without a transaction of their own.
            creates.ForEach(editor.UndoRedoManager.RecordCommand);
        }

        /// <summary>
        /// Records one MoveItemCommand per item, using the start, length and offset the view now
        /// shows, all in one transaction. An empty list commits an empty transaction.
        /// </summary>
        private void MoveItems(IList<IItemContent> itemVMs)
        {
            try
            {
                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                foreach (ItemVM item in itemVMs)
                {
                    editor.UndoRedoManager.RecordCommand(new MoveItemCommand(item.ItemModel, item.Start, item.Length, item.Offset, editor, editor.SetFocus, OF.IQ(49994) != 0));
                }

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(98868), ex);
            }
        }

        /// <summary>
        /// Adds exactly one item; any other count is only logged at debug level and dropped.
        /// Nothing happens when the target is not a TrackVM or the item has no content.
        /// </summary>
        private void AddItem(ILayerContent target, IList<IItemContent> itemVMs, int edgeOffset)
        {
            if (itemVMs.Count != 1)
            {
                log.Debug(MF.IQ(98943));
                return;
            }

            if (itemVMs[0] is ItemVM itemViewModel)
            {
                if (target is TrackVM tgtTrack && itemViewModel.Content != null)    // Normaler Insert-Job
                {
                    if (edgeOffset == 0) // Das Ziel ist der Layer selbst
                    {
                        editor.UndoRedoManager.RecordCommand(new CreateItemCommand(itemViewModel, tgtTrack.TrackModel.ID, designTimeContent, runtimeContent, editor, editor.SetFocus, null, null));
                    }
                    else if (edgeOffset < 0)
                    {
                        AddItemInNewTrack(tgtTrack, itemViewModel, OF.IQ(50010));
                    }
                    else
                    {
                        AddItemInNewTrack(tgtTrack, itemViewModel, OF.IQ(50014));
                    }
                }
            }
        }


        /// <summary>
        /// Swaps the item under the drop for the dropped one, all in one transaction. The old item
        /// is removed, the new one is created in the container track and moved to the old item's
        /// start and length with offset 0, and then its anchored children are fitted. Example:
        /// replacing an item at start 500, length 1000 gives the new item start 500 and length
        /// 1000.
        /// </summary>
        private void ReplaceItem(List<IItemContent> itemVMs, TimelineEffectItem target, ILayerContent container)
        {
            if (itemVMs.Count != 1)
            {
                log.Debug(MF.IQ(99056));
                return;
            }

            (target.Context as ItemVM)?.ItemModel.UpdatePropertyValuesFromContent();

            if (itemVMs[0] is ItemVM ivm)
            {
                if (container is TrackVM tvm)
                {
                    try
                    {
                        ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                        editor.UndoRedoManager.RecordCommand(new RemoveItemCommand((ItemVM)target.Context, editor, designTimeContent, runtimeContent, editor.SetFocus));

                        editor.UndoRedoManager.RecordCommand(new CreateItemCommand(ivm, tvm.TrackModel.ID, designTimeContent, runtimeContent, editor, editor.SetFocus, null, null));

                        editor.UndoRedoManager.RecordCommand(new MoveItemCommand(ivm.ItemModel, target.Start, target.Length, 0, editor, editor.SetFocus, OF.IQ(50030) != 0));

                        // Called after the move is recorded, with the old item's length, which the
                        // new item's children are fitted to.
                        AdjustAnchoredChildren(ivm.ItemModel, target.Start, target.Length);

                        editor.UndoRedoManager.CommitTransaction(transaction);
                    }
                    catch (Exception ex)
                    {
                        log.Error(MF.IQ(99177), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Only children in the item's own tracks that are anchored on the right are moved;
        /// children anchored only on the left, or not at all, keep their place.
        /// </summary>
        private void AdjustAnchoredChildren(TimelineLayoutItem newItem, long insertStart, long insertDuration)
        {
            foreach (TimelineLayoutTrack trackModel in newItem.Children)
            {
                foreach (TimelineLayoutItem itemModel in trackModel.Children)
                {
                    if (itemModel.IsAnchoredRight)
                    {
                        // Anchored on both sides, the child is given the parent item's length,
                        // starting at 0.
                        if (itemModel.IsAnchoredLeft)
                        {
                            editor.UndoRedoManager.RecordCommand(new MoveItemCommand(itemModel, 0, insertDuration, 0, editor, editor.SetFocus, OF.IQ(50038) != 0));
                        }
                        else // fixed Duration
                        {
                            // Anchored on the right only, the child keeps its length and is placed
                            // to end at the parent's end. Example: parent length 1000 and child
                            // length 300 give start 700, length 300; a child of length 1200 gives
                            // start -200, so it is clamped to start 0 and length 1000.
                            long Duration = itemModel.Length;

                            long Start = insertDuration - Duration;
                            if (Start < 0)
                            {
                                Duration = insertDuration;

                                Start = 0;
                            }

                            editor.UndoRedoManager.RecordCommand(new MoveItemCommand(itemModel, Start, Duration, 0, editor, editor.SetFocus, OF.IQ(50054) != 0));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes each layout item's property values from its content before its removal is
        /// recorded. Items whose layout item has no parent, being in no track, are skipped. All the
        /// removals form one transaction.
        /// </summary>
        private void RemoveItems(IList<IItemContent> itemVMs)
        {
            try
            {
                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                foreach (ItemVM itemVM in itemVMs)
                {
                    itemVM.ItemModel.UpdatePropertyValuesFromContent();

                    if (itemVM.ItemModel.Parent != null)
                    {
                        editor.UndoRedoManager.RecordCommand(new RemoveItemCommand(itemVM, editor, designTimeContent, runtimeContent, editor.SetFocus));
                    }
                }

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(99256), ex);
            }
        }

        /// <summary>
        /// Anchors on the left only items that start at 0; the other items in the list get no
        /// command.
        /// </summary>
        private void AnchorItemsLeft(IList<IItemContent> itemVMs)
        {
            try
            {
                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                foreach (IItemContent item in itemVMs)
                {
                    if (item is ItemVM itemVM)
                    {
                        if (itemVM.Start == 0)
                        {
                            editor.UndoRedoManager.RecordCommand(new ChangeAnchoringCommand(itemVM, ChangeAnchoringCommand.Side.Left, true, editor.SetFocus));
                        }
                    }
                }

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(99335), ex);
            }
        }


        /// <summary>
        /// Anchors on the right only items whose end equals the length of their view layer; an item
        /// without a layer gets no command.
        /// </summary>
        private void AnchorItemsRight(IList<IItemContent> itemVMs)
        {
            try
            {
                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                foreach (IItemContent item in itemVMs)
                {
                    if (item is ItemVM itemVM)
                    {
                        if (itemVM.EffectItem.ParentLayer != null && itemVM.End == itemVM.EffectItem.ParentLayer.Length)
                        {
                            editor.UndoRedoManager.RecordCommand(new ChangeAnchoringCommand(itemVM, ChangeAnchoringCommand.Side.Right, true, editor.SetFocus));
                        }
                    }
                }

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(99412), ex);
            }
        }

        /// <summary>
        /// Clears both anchors of every ItemVM in the list, whatever its position.
        /// </summary>
        private void RemoveAnchors(IList<IItemContent> itemVMs)
        {
            try
            {
                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                foreach (IItemContent item in itemVMs)
                {
                    if (item is ItemVM itemVM)
                    {
                        editor.UndoRedoManager.RecordCommand(new ChangeAnchoringCommand(itemVM, ChangeAnchoringCommand.Side.Both, false, editor.SetFocus));
                    }
                }

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(99491), ex);
            }
        }

        /// <summary>
        /// The track ID is made before either command, so the item command can name the track the
        /// track command will create. Both commands form one transaction, so one undo removes the
        /// track and the item together.
        /// </summary>
        private void AddItemInNewTrack(TrackVM container, ItemVM newItem, int edge)
        {
            try
            {
                Guid ID = Guid.NewGuid();

                ITransaction transaction = editor.UndoRedoManager.StartTransaction();

                editor.UndoRedoManager.RecordCommand(new CreateTrackCommand(container, ID, edge, editor, editor.SetFocus));

                editor.UndoRedoManager.RecordCommand(new CreateItemCommand(newItem, ID, designTimeContent, runtimeContent, editor, editor.SetFocus, null, null));

                editor.UndoRedoManager.CommitTransaction(transaction);
            }
            catch (Exception ex)
            {
                log.Error(MF.IQ(99574), ex);
            }
        }

        #region Folder "Animations"

        /// <summary>
        /// Removes the animation's ID from the animations property of the object it animates, then
        /// releases the animation's design-time object. The two commands are recorded one after the
        /// other, with no transaction opened here.
        /// </summary>
        private void RemoveAnimation(AnimationVM vm)
        {
            TimelineLayoutAnimationTrack alat = vm.AnimationTrack;

            editor.UndoRedoManager.RecordCommand(new ObjectRefCollectionDesignTimePropertyRemoveValueCommand(designTimeContent, alat.AnimationParentID, PropertyAnimator.PropertyAnimations, alat.Content.ID,
                editor.SetFocus));

            editor.UndoRedoManager.RecordCommand(new ReleaseDesignTimeObjectCommand(designTimeContent, runtimeContent, alat.Content.ID, editor.SetFocus, PropertyAnimator.Class));
        }

        #endregion Folder "Animations"
    }
}
