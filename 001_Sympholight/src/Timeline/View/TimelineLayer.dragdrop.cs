#region Using Directives

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace Sympholight.Timeline.View
{
    /// <summary>
    ///  Evaluates the drag and drop events that occur on a timeline.
    /// </summary>
    internal sealed class TimelineDragDropRouter
    {
        #region Private Fields

        private readonly ToolTip toolTip = new ToolTip();
        private readonly long dropMagnetSize;
        private long trackMousePosition;
        private long trackShowLength = TimeLine.MaxShowLength;
        private long trackStart;
        private long trackEnd;

        // magnet stuff
        private List<TimelineEffectItem> dropMagnetItems;
        private List<long> dropMagnets;
        private TimelineLayer myLayer;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineDragDropRouter"/> class.
        /// </summary>
        /// <param name="magnetSize">The magnet size.</param>
        public TimelineDragDropRouter(long magnetSize)
        {
            dropMagnetSize = magnetSize;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        /// <value>The layer.</value>
        public TimelineLayer Layer
        {
            get => myLayer;

            set => myLayer = value;
        }

        #endregion

        #region Public Methods

        #region Drop Evaluation

        /// <summary>
        /// Does the rearrange and recalc. Returns true if the new position is acceptable false otherwise.
        /// </summary>
        /// <param name="routedEventArgs">The routed event args.</param>
        /// <param name="mousePos">The mouse position.</param>
        /// <returns></returns>
        public bool EvaluateDrop(DragEventArgs routedEventArgs, long mousePos)
        {
            var dropData =
                (TimelineDataContainer)routedEventArgs.Data.GetData(typeof(TimelineDataContainer).FullName);
            var effectItem = dropData.Item;

            // Clamps the drop into the show area before any magnet is applied, so the magnets
            // below always start from a position inside the show.
            CalculateTrackPosition(mousePos, effectItem);

            if (dropMagnets != null) // has magnets at effect length?
            {
                // if there is a frame with fadeout
                if (effectItem.FadeOutLength > 0 && dropMagnets != null)
                {
                    // Snaps the point where the fade out begins (trackEnd minus FadeOutLength) to
                    // a magnet, then shifts the whole item so its length is kept. With a fade out
                    // of 20 and a magnet at 500, trackEnd becomes 520.
                    var magnet = SnapUtility.GetSnapPosition(trackEnd - effectItem.FadeOutLength,
                                                     dropMagnets);
                    if (magnet >= 0)
                    {
                        trackEnd = magnet + effectItem.FadeOutLength;
                        trackStart = trackEnd - effectItem.Length;
                    }
                }

                // Runs after the fade out snap, so a fade in magnet that is found wins over it.
                // The same goes for each later snap: the start magnet below has the final say.
                if (effectItem.FadeInLength > 0 && dropMagnets != null)
                {
                    var magnet = SnapUtility.GetSnapPosition(trackStart + effectItem.FadeInLength,
                                                     dropMagnets);
                    if (magnet >= 0)
                    {
                        trackStart = magnet - effectItem.FadeInLength;
                        trackEnd = trackStart + effectItem.Length;
                    }
                }

                // magnetize end
                var m = SnapUtility.GetSnapPosition(trackEnd, dropMagnets);
                if (m >= 0)
                {
                    trackEnd = m;
                    trackStart = trackEnd - effectItem.Length;
                }
                // magnetize tracked item start
                m = SnapUtility.GetSnapPosition(trackStart, dropMagnets);
                if (m >= 0)
                {
                    trackStart = m;
                    trackEnd = trackStart + effectItem.Length;
                }
            }
            // The items that overlap are looked up only after every snap, because the snapping can
            // move the item onto or off a neighbour.
            dropMagnetItems = Layer.GetItemsInRange(trackStart, trackEnd);

            // check if the item can be inserted in the current mode
            if (dropMagnetItems.Count == 0
                && trackEnd <= trackShowLength)
            {
                toolTip.IsOpen = false;
                effectItem.Start = trackStart;
                effectItem.UpdateMargin();
                routedEventArgs.Effects = DragDropEffects.Copy;
                dropData.Mode = TimelineDataContainer.DropMode.Empty;
                return true;
            }
            // handle magnetism
            var magnetPosition = CalculateMagnetPosition(effectItem, dropMagnetItems);
            if (magnetPosition >= 0)
            {
                toolTip.IsOpen = false;
                // DockOffset is shifted by the same amount as the snap, so that it stays in step
                // with the new Start.
                var difference = trackStart - magnetPosition;
                effectItem.Start = magnetPosition;
                effectItem.DockOffset -= difference;
                effectItem.UpdateMargin();
                routedEventArgs.Effects = DragDropEffects.Copy;
                dropData.Mode = TimelineDataContainer.DropMode.Magnetize;
                return true;
            }
            // handle explicit repasting
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && TryFit(effectItem))
            {
                toolTip.IsOpen = false;
                effectItem.ItemState = TimelineEffectItem.TimelineItemState.Dropped;
                dropData.Mode = TimelineDataContainer.DropMode.Fit;
                routedEventArgs.Effects = DragDropEffects.Copy;
                return true;
            }
            // handle explicit replacing
            if (Keyboard.IsKeyDown(Key.LeftAlt) && TryReplace(effectItem))
            {
                toolTip.IsOpen = false;
                effectItem.ItemState = TimelineEffectItem.TimelineItemState.Dropped;
                dropData.Mode = TimelineDataContainer.DropMode.Replace;
                routedEventArgs.Effects = DragDropEffects.Copy;
                return true;
            }
            // else we push, if allowed
            toolTip.Content = "Item is dropped on item - use alt or control to replace";
            toolTip.IsOpen = true;
            if (TryPush(effectItem))
            {
                routedEventArgs.Effects = DragDropEffects.Copy;
                effectItem.ItemState = TimelineEffectItem.TimelineItemState.Dropped;
                dropData.Mode = TimelineDataContainer.DropMode.Push;
                return true;
            }
            // A rejected drop still moves the item to trackStart and marks it Dropped, so the
            // preview follows the mouse even though the result is false.
            routedEventArgs.Effects = DragDropEffects.None;
            effectItem.ItemState = TimelineEffectItem.TimelineItemState.Dropped;
            dropData.Mode = TimelineDataContainer.DropMode.Push;
            effectItem.Start = trackStart;
            effectItem.UpdateMargin();
            return false;
        }

        #endregion

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            toolTip.IsOpen = false;
            dropMagnetItems = null;
            dropMagnets = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Calculates the final position on the track and the drive
        /// </summary>
        /// <param name="mousePos">MousePos for pasted item.</param>
        /// <param name="pastedItem">The pasted item.</param>
        private void CalculateTrackPosition(long mousePos, TimelineEffectItem pastedItem)
        {
            // get position int track
            trackMousePosition = mousePos;
            // MouseOffsetX keeps the grab point under the cursor. Grabbing an item at offset 30
            // with the mouse at 100 gives start 70, and a negative result is clamped to 0.
            trackStart = trackMousePosition - pastedItem.MouseOffsetX;
            trackStart = trackStart < 0 ? 0 : trackStart;
            trackEnd = trackStart + pastedItem.Length;

            trackShowLength = TimeLine.MaxShowLength;

            // show area 
            if (Layer is ItemLayer item)
            {
                // On an ItemLayer the usable length is the layer's own length instead of the show
                // maximum.
                trackShowLength = item.Length;
            }
            if (trackEnd > trackShowLength)
            {
                // An item that would run past the end is pulled back so that its end meets the
                // limit. When the item is longer than the area, start clamps to 0 and the end
                // still overshoots.
                trackStart = trackShowLength - pastedItem.Length;
                trackStart = trackStart < 0 ? 0 : trackStart;
                trackEnd = trackStart + pastedItem.Length;
            }
        }

        /// <summary>
        /// Calculates the magnet for dragging an env
        /// </summary>
        /// <param name="dragItem">The drag item.</param>
        /// <param name="dropItems">The drop items.</param>
        /// <returns></returns>
        private long CalculateMagnetPosition(TimelineEffectItem dragItem, List<TimelineEffectItem> dropItems)
        {
            // fist handle push
            if (Layer.FindItemAt(trackMousePosition) == null  // no item below the mouse cursor
                && Layer.FindItemAfter(trackMousePosition) == null) 
            {
                var lastItem = Layer.FindItemBefore(trackMousePosition);
                if (lastItem != null 
                    && lastItem.End + dragItem.Length <= trackShowLength)
                {
                    return lastItem.End;
                }
                return -1;
            }
            // Snapping to a neighbour is tried only when the drop overlaps exactly one item.
            if (dropItems.Count != 1)
            {
                return -1;
            }
            // magnetize if possible
            var collision = dropItems[0];
            var die = trackStart + dragItem.Length;
            if (collision.Start < trackStart) // if the item overlaps
            {
                // The tolerance is a pixel size turned into time units. A magnet size of 5 with 10
                // units per pixel allows an overlap of up to 50.
                if (collision.End - trackStart <= dropMagnetSize * dragItem.TimeUnitsPerPixel 
                    && Layer.GetItemsInRange(collision.End, collision.End + dragItem.Length).Count == 0)
                {
                    return collision.End;
                }
                return -1;
            }
            // else a collision
            if (die - collision.Start <= dropMagnetSize * dragItem.TimeUnitsPerPixel 
                && Layer.GetItemsInRange(collision.Start - dragItem.Length, collision.Start).Count == 0)
            {
                return collision.Start - dragItem.Length;
            }
            return -1;
        }

        #region Magnet Methods

        /// <summary>
        /// Calculate the next magnet for a range with a start, end and length
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="magnets"></param>
        /// <returns></returns>
        private static long MagnetizeLength(long start, long length, IList<long> magnets)
        {
            var magnet = SnapUtility.GetSnapPosition( start + length, magnets);
            if (magnet >= 0)
            {
                length = magnet - start;
            }
            return length;
        }

        #endregion

        #region Pushing the Effectitem

        /// <summary>
        /// Tries to preview the following items being pushed right by the drag item. Returns false
        /// when no push is needed or when the pushed items would run past the end of the show.
        /// </summary>
        private bool TryPush(TimelineEffectItem dragItem)
        {
            // set internal to effect item		
            var dragItemStart = trackStart;
            var dragItemEnd = trackEnd;

            // get the item before
            var previousItem = Layer.FindItemBefore(trackStart);

            TimelineConnectedItem nextItem;
            if (previousItem != null)
            {
                // overlap of drop at effectitem end, no need for pushing
                if (previousItem.End > trackMousePosition)
                {
                    return false;
                }
                // overlap of drag item with the effectitem end
                if (previousItem.End > trackStart)
                {
                    dragItemStart = previousItem.End;
                    dragItemEnd = dragItemStart + dragItem.Length;
                }
                nextItem = previousItem.NextItem;
            }
            else
            {
                // Minus one makes an item that starts exactly at trackStart count as the next
                // item.
                nextItem = Layer.FindItemAfter(trackStart - 1);
            }

            // the items do not overlaps
            if (nextItem == null || dragItemEnd <= nextItem.Start)
            {
                return false;
            }

            // calculate magnitude, that the dragItem will overlap the other items
            long overlapMagnitude = dragItemEnd - nextItem.Start;

            // create a list to store all length
            var lengths = new List<double> { nextItem.Length };

            // add the effect lenghts with gaps, when they will overlap the dragItem 
            var currentItem = nextItem;
            // Each gap between successive items absorbs part of the overlap. The walk stops once
            // the gaps have taken it all, and every item collected in lengths will be moved.
            while (overlapMagnitude > 0)
            {
                // get the next item
                var nextEffect = currentItem.NextItem;
                long deltaLength;
                // next effect found
                if (nextEffect != null)
                {
                    deltaLength = nextEffect.Start - currentItem.End;
                    overlapMagnitude -= deltaLength;
                    currentItem = nextEffect;
                    lengths.Add(nextEffect.Length);
                }
                else
                {
                    // The last item can only use the space that is left before the show end. If
                    // the overlap is still not absorbed there, the push cannot work.
                    deltaLength = trackShowLength - currentItem.End;
                    overlapMagnitude -= deltaLength;
                    // cant collide with any effects
                    if (overlapMagnitude > 0)
                    {
                        return false;
                    }
                }
            }

            // paste the drop item in the free effect area
            dragItem.Start = dragItemStart;
            dragItem.UpdateMargin();
            // Only the preview is added here; the items are not moved yet.
            dragItem.AddPushPreview(dragItem.Length, lengths);
            return true;
        }

        #endregion

        #region Fit the effectitem between the existing items

        /// <summary>
        /// Calc the position to fit the drop effectitem to min length and to its free space area
        /// </summary>
        /// <param name="dragItem"></param>
        /// <returns>False if the item cannot be fitted into the free area</returns>
        private bool TryFit(TimelineEffectItem dragItem)
        {
            if (!dragItem.Resizable)
            {
                return false;
            }

            // The free gap is measured around the mouse, not around trackStart.
            Layer.GetFreeRange(trackMousePosition, out var start, out var length);

            // check if free area is smaller than the minimal length or larger than the dragItem
            if (length < dragItem.MinimalSize || length > dragItem.Length)
            {
                return false;
            }

            dragItem.Start = trackStart;
            dragItem.UpdateMargin();
            dragItem.AddFitPreview(start, length);
            return true;
        }

        #endregion

        #region Replacing the Effectitem

        private bool TryReplace(TimelineEffectItem dropItem)
        {
            var replaceItem = Layer.FindItemAt(trackMousePosition);
            if (replaceItem == null) // no item = no replace
            {
                return false;
            }

            // length of drop item is fixed but does not equal the length of the replace item
            if (!dropItem.Resizable && replaceItem.Length != dropItem.Length)
            {
                return false;
            }

            // dropped item is not within allowed size bounderies
            if (replaceItem.Length < dropItem.MinimalSize
                || replaceItem.Length > dropItem.MaximalSize)
            {
                return false;
            }

            // paste the item to allow calculation of the previews
            dropItem.Start = trackStart;
            dropItem.UpdateMargin();
            dropItem.AddReplacePreview(replaceItem);
            return true;
        }

        #endregion

        /// <summary>
        /// Sets the magnet positions
        /// </summary>
        /// <param name="magnets">The magnets.</param>
        public void SetMagnets(List<long> magnets)
        {
            // The list is stored as given and not copied. Clear sets it back to null, which turns
            // snapping off in EvaluateDrop.
            dropMagnets = magnets;
        }

        #endregion
    }
}
