/*
 * Runs one drag-and-drop move of a track row within a TreeView and works out the index where the
 * dragged row should land. PerformDragDrop hooks the tree's DragOver, dims the source row and
 * blocks in DragDrop.DoDragDrop. Each DragOver finds the main-track row under the pointer, sets
 * DropIndex and highlights the top or bottom edge of that row, clearing the highlight on the row
 * hovered before. When the drag ends the index is corrected for taking the source out, and the
 * method reports whether a move is needed.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace A
{
    /// <summary>
    /// Implements the drag and drop behavior for the tracks.
    /// </summary>
    internal sealed class TimelineTrackDropContainer
    {
        private readonly TimeTreeViewItem SourceItem;

        private readonly TreeView TreeView;

        /// <summary>
        /// Both indices are taken at construction: InitTrackIndex is the source's position and
        /// LastTrackIndex the last index among the tree's top-level items.
        /// </summary>
        private readonly int InitTrackIndex;

        private readonly int LastTrackIndex;

        private TimeTreeViewItem currentTarget;

        private TimeTreeViewItem previousTarget;

        private int dropIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineTrackDropContainer"/> class.
        /// </summary>
        /// <param name="item">The track to drag.</param>
        /// <param name="treeView">The tree view that contains the track.</param>
        public TimelineTrackDropContainer(TimeTreeViewItem item, TreeView treeView)
        {
            SourceItem = item;
            TreeView = treeView;
            LastTrackIndex = treeView.Items.Count - 1;
            InitTrackIndex = treeView.Items.IndexOf(item);
        }

        public int DropIndex
        {
            get { return this.dropIndex; }
            private set { this.dropIndex = value; }
        }

        public bool PerformDragDrop()
        {
            this.TreeView.DragOver += this.OnTreeViewDragOver;
            this.SourceItem.ShowDisabled = true;
            var result = DragDrop.DoDragDrop(this.TreeView, new DataObject(MF.IQ(90635), this.SourceItem), DragDropEffects.Move);
            this.TreeView.DragOver -= this.OnTreeViewDragOver;
            this.SourceItem.ShowDisabled = false;

            this.ClearPreviousHighlight();

            // A target below the source is moved up one, since taking the source out shifts later
            // rows up; with the source at 1 and a drop below row 3, DropIndex 4 becomes 3.
            if (this.DropIndex > this.InitTrackIndex)
            {
                this.DropIndex -= 1;
            }

            // False when the drop was cancelled or would leave the track where it was; a source at
            // 2 dropped just below itself gives 3, which is corrected to 2.
            return result != DragDropEffects.None && this.InitTrackIndex != this.DropIndex;
        }

        internal void OnTreeViewDragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.Move;
            e.Handled = true;

            FrameworkElement currentElement = e.OriginalSource as FrameworkElement;

            // The walk starts at the parent, so the match is the nearest enclosing row that is not
            // a sub-track; pointing at a sub-track targets its main row.
            while (currentElement != null)
            {
                currentElement = VisualTreeHelper.GetParent(currentElement) as FrameworkElement;
                TimeTreeViewItem target = currentElement as TimeTreeViewItem;
                if (target != null && target.IsSubTrack == false)
                {
                    this.currentTarget = target;
                    break;
                }
            }

            // While the pointer is over the source row, DropIndex and highlights stay as they
            // were.
            if (this.SourceItem != this.currentTarget)
            {
                if (this.currentTarget == null)
                {
                    var position = e.GetPosition(this.TreeView);
                    this.UpdateDropPositionOutsideTracks(position);
                }
                else
                {
                    var position = e.GetPosition(this.currentTarget);
                    this.UpdateDropPositionOnTrack(position);
                }
            }

            this.ClearPreviousHighlight();
            this.previousTarget = this.currentTarget;
            // Reset so the next DragOver starts without a target, which also lets
            // ClearPreviousHighlight after the drag clear the last row.
            this.currentTarget = null;
        }

        private void ClearPreviousHighlight()
        {
            if (this.previousTarget != null && this.currentTarget != this.previousTarget)
            {
                this.previousTarget.HighlightTop = false;
                this.previousTarget.HighlightBottom = false;
            }
        }

        private void UpdateDropPositionOnTrack(Point position)
        {
            // The upper half of the target inserts before it and the lower half after it; on a row
            // 40 high, Y 25 gives 0.625, so the index is the row's index plus one and the bottom
            // edge is highlighted.
            double relativeY = position.Y / this.currentTarget.ActualHeight;
            int sourceTrackIndex = this.TreeView.Items.IndexOf(this.currentTarget);

            if (relativeY >= 0.5)
            {
                this.DropIndex = sourceTrackIndex + 1;
                this.currentTarget.HighlightTop = false;
                this.currentTarget.HighlightBottom = true;
            }
            else
            {
                this.DropIndex = sourceTrackIndex;
                this.currentTarget.HighlightTop = true;
                this.currentTarget.HighlightBottom = false;
            }
        }

        private void UpdateDropPositionOutsideTracks(Point position)
        {
            // Above the tree the track goes first; anywhere else outside a row it goes after the
            // last track.
            if (position.Y <= 0.0)
            {
                this.DropIndex = 0;
                this.currentTarget = this.TreeView.Items[0] as TimeTreeViewItem;
                if (this.currentTarget != null)
                {
                    this.currentTarget.HighlightTop = true;
                    this.currentTarget.HighlightBottom = false;
                }
            }
            else
            {
                this.DropIndex = this.LastTrackIndex + 1;
            }
        }
    }
}
