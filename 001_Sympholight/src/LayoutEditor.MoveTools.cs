/*
 * Lines up or evenly spaces selected layout elements, either as individually selected 3D elements
 * or as whole groups. Each operation reads current positions and computes a new absolute X, Y and
 * Z for every affected element. It passes those arrays and the matching element indices to a
 * MoveLayoutElementsAbsCommand, which is recorded with the command manager rather than written to
 * the layout here. Positions are element centres, edges come from layout bounding boxes, and the
 * formulas treat Top as the larger Y and Bottom as the smaller. Group variants skip locked or
 * hidden groups and shift each remaining group as one rigid block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using Sympholight.Properties;
using Sympholight.ShowDeviceTree;
using AlignmentType = Torverex.Devices.Arrangement.EditLayout.AlignmentType;

namespace Sympholight
{
    /// <summary>
    /// Holds no position state of its own; every call reads the selection and layout again, so
    /// results always reflect the selection at call time.
    /// </summary>
    internal sealed class LayoutElementAlignmentEditor
    {
        /// <summary>
        /// Supplies the per-element 3D selection for Align and Distribute, and the layout used by
        /// the group-based methods through FixtureSelectionObject.
        /// </summary>
        private readonly SelectionManager _selectionManager;
        /// <summary>
        /// Supplies the layout for the per-element Align and Distribute methods only.
        /// </summary>
        private readonly Editor.LayoutEditor _editor;
        /// <summary>
        /// Receives each computed move as a recorded command, so callers get one command per call.
        /// </summary>
        private readonly ICommandManager _commandManager;

        public LayoutElementAlignmentEditor(SelectionManager selectionManager, Editor.LayoutEditor layoutEditor, ICommandManager commandManager)
        {
            _selectionManager = selectionManager;
            _editor = layoutEditor;
            _commandManager = commandManager;
        }

        /// <summary>
        /// Aligns every selected element to one edge or centre line of the selection's combined
        /// bounding box; other axes keep their current values.
        /// </summary>
        public void Align(AlignmentType dir)
        {
            Layout layout = _editor.CurrentLayout;
            int selectionCount = _selectionManager.Control3DSelection.Count;
            // The index array is passed to the command alongside the position arrays, which are
            // filled by position i in Control3DSelection, so entry i of each array must describe
            // the same element.
            int[] indices = _selectionManager.Control3DSelectionIndices.ToArray();
            double[] newPosX = new double[selectionCount];
            double[] newPosY = new double[selectionCount];
            double[] newPosZ = new double[selectionCount];

            // compute the bounding box of all selected elements: 
            Cube3D boundingBox = layout.GetFullBoundingBox3D(indices);

            for (int i = 0; i < selectionCount; i++)
            {
                LayoutElement element = _selectionManager.Control3DSelection[i].Item2;

                switch (dir)
                {
                case AlignmentType.HorizontalCenter:
                    newPosX[i] = boundingBox.CenterX;
                    newPosY[i] = element.PosY;
                    newPosZ[i] = element.PosZ;
                    break;
                case AlignmentType.VerticalCenter:
                    newPosX[i] = element.PosX;
                    newPosY[i] = boundingBox.CenterY;
                    newPosZ[i] = element.PosZ;
                    break;
                case AlignmentType.Right:
                    // Since PosX is the element centre, subtracting half the width puts its right
                    // edge on the box edge: box Right 10 and width 4 give PosX 8.
                    newPosX[i] = boundingBox.Right - (element.Width / 2.0f);
                    newPosY[i] = element.PosY;
                    newPosZ[i] = element.PosZ;
                    break;
                case AlignmentType.Left:
                    // Adding half the width puts the element's left edge on the box's left edge:
                    // Left 0 and width 4 give PosX 2.
                    newPosX[i] = boundingBox.Left + (element.Width / 2.0f);
                    newPosY[i] = element.PosY;
                    newPosZ[i] = element.PosZ;
                    break;
                case AlignmentType.Top:
                    newPosX[i] = element.PosX;
                    // Top is the larger Y, so subtracting half the height puts the element's upper
                    // edge on the box top.
                    newPosY[i] = boundingBox.Top - (element.Height / 2.0f);
                    newPosZ[i] = element.PosZ;
                    break;
                case AlignmentType.Bottom:
                    newPosX[i] = element.PosX;
                    // Bottom is the smaller Y, so adding half the height puts the element's lower
                    // edge on the box bottom.
                    newPosY[i] = boundingBox.Bottom + (element.Height / 2.0f);
                    newPosZ[i] = element.PosZ;
                    break;
                }
            }

            var command = new MoveLayoutElementsAbsCommand(layout, indices, newPosX, newPosY, newPosZ, A.RibbonTabSwitcher.FocusSetup);
            _commandManager.RecordCommand(command);
        }

        /// <summary>
        /// Spaces the selection so the gaps between neighbouring edges are equal, keeping the
        /// outermost two elements in place; with two or fewer elements there is nothing between
        /// them to move, so it returns without recording a command.
        /// </summary>
        public void Distribute(AlignmentType dir)
        {
            int selectionCount = _selectionManager.Control3DSelection.Count;
            if (selectionCount <= 2) return;

            Layout layout = _editor.CurrentLayout;
            int[] indices = new int[selectionCount];
            double[] newPosX = new double[selectionCount];
            double[] newPosY = new double[selectionCount];
            double[] newPosZ = new double[selectionCount];

            // sort the elements by position
            var sortedElements = dir == AlignmentType.VerticalCenter
                                     ? _selectionManager.Control3DSelection.OrderBy(p => p.Item2.PosY).ToArray()
                                     : _selectionManager.Control3DSelection.OrderBy(p => p.Item2.PosX).ToArray();

            // calculate some variables
            double gapX = 0;
            double gapY = 0;
            // Sums all widths and heights and stores indices in sorted order, so indices, position
            // arrays and sortedElements all share the same ordering.
            for (int i = 0; i < sortedElements.Length; i++)
            {
                var element = sortedElements[i];
                LayoutElement layoutElement = element.Item2;
                gapX += layoutElement.Width;
                gapY += layoutElement.Height;
                indices[i] = element.Item1;
            }
            // The box spans from the outer edge of the first element to the outer edge of the
            // last, so its size minus the summed sizes is the free space to share out.
            Cube3D boundingBox = layout.GetFullBoundingBox3D(indices);
            double width = boundingBox.SizeX;
            double height = boundingBox.SizeY;

            const int first = 0;
            int last = selectionCount - 1;
            // Free space is split into selectionCount - 1 equal gaps. Example: widths 2, 2, 2 with
            // centres 1, 4, 11 give box width 12, summed width 6 and padding 3.
            double paddingX = (width - gapX) / (selectionCount - 1);
            double paddingY = (height - gapY) / (selectionCount - 1);
            double lastPos;
            // lastPos starts at the far edge of the first element (centre plus half size) and then
            // tracks the far edge of each placed element.
            if (dir == AlignmentType.VerticalCenter)
            {
                LayoutElement firstElement = sortedElements[first].Item2;
                lastPos = firstElement.PosY + (firstElement.Height / 2.0f);
            }
            else
            {
                LayoutElement firstElement = sortedElements[first].Item2;
                lastPos = firstElement.PosX + (firstElement.Width / 2.0f);
            }

            // edit first and last:
            LayoutElement element0 = sortedElements[first].Item2;
            // The first and last sorted elements keep their positions; they anchor the span that
            // the middle elements fill.
            newPosX[first] = element0.PosX;
            newPosY[first] = element0.PosY;
            newPosZ[first] = element0.PosZ;
            LayoutElement elementLast = sortedElements[last].Item2;
            newPosX[last] = elementLast.PosX;
            newPosY[last] = elementLast.PosY;
            newPosZ[last] = elementLast.PosZ;

            // Continuing the example, the middle element gets centre 2 + 3 + 1 = 6 and lastPos
            // becomes 7, leaving a gap of 3 before the last element's left edge at 10.
            for (int i = first + 1; i < sortedElements.Length - 1; i++)
            {
                LayoutElement element = sortedElements[i].Item2;
                switch (dir)
                {
                case AlignmentType.HorizontalCenter:
                    {
                        var widthDiv2 = element.Width / 2.0f;
                        newPosX[i] = lastPos + paddingX + widthDiv2;
                        lastPos = newPosX[i] + widthDiv2;
                        newPosY[i] = element.PosY;
                        newPosZ[i] = element.PosZ;
                        break;
                    }
                case AlignmentType.VerticalCenter:
                    {
                        var heightDiv2 = element.Height / 2.0f;
                        newPosY[i] = lastPos + paddingY + heightDiv2;
                        lastPos = newPosY[i] + heightDiv2;
                        newPosX[i] = element.PosX;
                        newPosZ[i] = element.PosZ;
                        break;
                    }
                // Only HorizontalCenter and VerticalCenter are handled; any other direction throws
                // here, because with more than two elements the loop always runs at least once.
                default:
                    throw new NotSupportedException();
                }
            }

            var command = new MoveLayoutElementsAbsCommand(layout, indices, newPosX, newPosY, newPosZ, A.RibbonTabSwitcher.FocusSetup);
            _commandManager.RecordCommand(command);
        }
        /// <summary>
        /// Moves each eligible group as a block so that its own bounding-box centre lands on the
        /// centre of all eligible groups combined, along the chosen axis.
        /// </summary>
        private void Center(AlignmentType dir, IList<GroupShowElement> selectedGroups) {
            Layout layout = _selectionManager.FixtureSelectionObject.CurrentLayout;
            
            List<int> indexList = new List<int>();
            int selectionCount = 0;
            foreach(var group in selectedGroups) {
                // Locked or hidden groups contribute neither to the combined box nor to the moved
                // elements, and both loops apply the same test so array sizes and fill counts
                // match.
                if (!group.Group.IsLocked && group.Group.IsVisible) {
                    indexList.AddRange(group.Group.Items);
                    selectionCount += group.Group.Items.Count;
                }
            }

            Cube3D boundingBox = layout.GetFullBoundingBox3D(indexList);
            double centerPos = 0;
            // For directions other than the two centre lines centerPos stays 0; Align only calls
            // this for those two.
            switch(dir) {
                case AlignmentType.VerticalCenter:
                    centerPos = boundingBox.CenterY;
                    break;
                case AlignmentType.HorizontalCenter:
                    centerPos = boundingBox.CenterX;
                    break;
            }


            int[] indices = new int[selectionCount];
            double[] newPosX = new double[selectionCount];
            double[] newPosY = new double[selectionCount];
            double[] newPosZ = new double[selectionCount];

            int curIndex = 0;            
            foreach(var group in selectedGroups)
                if (!group.Group.IsLocked && group.Group.IsVisible) {
                    // Each group's own box gives the offset that preserves element spacing inside
                    // the group.
                    Cube3D bbGroup = layout.GetFullBoundingBox3D(group.Group.Items);
                    foreach(int index in group.Group.Items) {
                        LayoutElement element = layout.Elements[index];
                        newPosX[curIndex] = element.PosX;
                        newPosY[curIndex] = element.PosY;
                        newPosZ[curIndex] = element.PosZ;

                        switch(dir) {
                            case AlignmentType.VerticalCenter:
                                // Equivalent to shifting by centerPos minus the group centre (Top
                                // - SizeY/2), because Top is the larger Y.
                                newPosY[curIndex] = centerPos + (element.PosY - bbGroup.Top) + bbGroup.SizeY / 2.0f;
                                break;

                            case AlignmentType.HorizontalCenter:
                                // Shifts by centerPos minus the group centre. Example: Left 2,
                                // SizeX 4, centerPos 10 and PosX 3 give 10 + 1 - 2 = 9, a shift of
                                // 6 that moves the centre from 4 to 10.
                                newPosX[curIndex] = centerPos + (element.PosX - bbGroup.Left) - bbGroup.SizeX / 2.0f;
                                break;
                        }

                        indices[curIndex] = index;
                        curIndex++;
                    }
                }            
            var command = new MoveLayoutElementsAbsCommand(layout, indices, newPosX, newPosY, newPosZ, A.RibbonTabSwitcher.FocusSetup);
            _commandManager.RecordCommand(command);
        }

        /// <summary>
        /// Aligns eligible groups to the outermost edge among them in the chosen direction; centre
        /// alignments are delegated to Center.
        /// </summary>
        public void Align(AlignmentType dir, IList<GroupShowElement> selectedGroups) {
            if (dir == AlignmentType.VerticalCenter || dir == AlignmentType.HorizontalCenter) {
                Center(dir, selectedGroups);
                return;
            }

            Layout layout = _selectionManager.FixtureSelectionObject.CurrentLayout;
                        
            // The first eligible group seeds pos and anchorGroup; later groups replace them only
            // if strictly further out, so on a tie the earlier group stays the anchor.
            bool isFirst = true;
            double pos = 0.0f;
            LayoutGroup anchorGroup = null;

            int selectionCount = 0;
            foreach(var group in selectedGroups) {
                if (!group.Group.IsLocked && group.Group.IsVisible) {
                    Cube3D boundingBox = layout.GetFullBoundingBox3D(group.Group.Items);
                    selectionCount += group.Group.Items.Count;

                    if (isFirst) {
                        isFirst = false;
                        switch(dir) {
                            case AlignmentType.Left:
                                pos = boundingBox.Left;
                                break;
                            case AlignmentType.Right:
                                pos = boundingBox.Right;
                                break;
                            case AlignmentType.Top:
                                pos = boundingBox.Top;
                                break;
                            case AlignmentType.Bottom:
                                pos = boundingBox.Bottom;
                                break;
                        }
                        anchorGroup = group.Group;
                    } else {
                        // Left and Bottom look for the smallest edge value, Right and Top for the
                        // largest, matching Top being the larger Y.
                        switch(dir) {
                            case AlignmentType.Left:
                                if(boundingBox.Left < pos) {
                                    pos = boundingBox.Left;
                                    anchorGroup = group.Group;
                                }
                                break;
                            case AlignmentType.Right:
                                if(boundingBox.Right > pos) {
                                    pos = boundingBox.Right;
                                    anchorGroup = group.Group;
                                }
                                break;
                            case AlignmentType.Top:
                                if(boundingBox.Top > pos) {
                                    pos = boundingBox.Top;
                                    anchorGroup = group.Group;
                                }
                                break;
                            case AlignmentType.Bottom:
                                if(boundingBox.Bottom < pos) {
                                    pos = boundingBox.Bottom;
                                    anchorGroup = group.Group;
                                }
                                break;
                        }
                    }
                }
            }

            // selectionCount counts every element of eligible groups, including the anchor's, so
            // the command lists unchanged positions too.
            int[] indices = new int[selectionCount];
            double[] newPosX = new double[selectionCount];
            double[] newPosY = new double[selectionCount];
            double[] newPosZ = new double[selectionCount];
                    
            int curIndex = 0;            
            foreach(var group in selectedGroups)
                if (!group.Group.IsLocked && group.Group.IsVisible) {
                    Cube3D bbGroup = layout.GetFullBoundingBox3D(group.Group.Items);
                    foreach(int index in group.Group.Items) {
                        LayoutElement element = layout.Elements[index];
                        // The anchor group already defines pos, so its elements are copied through
                        // unchanged.
                        if (group.Group == anchorGroup) {
                            //Unchanged
                            newPosX[curIndex] = element.PosX;
                            newPosY[curIndex] = element.PosY;
                            newPosZ[curIndex] = element.PosZ;
                            indices[curIndex] = index;
                            curIndex++;
                        } else {
                            newPosX[curIndex] = element.PosX;
                            newPosY[curIndex] = element.PosY;
                            newPosZ[curIndex] = element.PosZ;
                            switch(dir) {
                                case AlignmentType.Left:
                                    // Each element keeps its offset from its group's edge, moving
                                    // the whole group by pos minus that edge. Example: group Left
                                    // 5, pos 2 and PosX 6 give 3, a shift of -3.
                                    newPosX[curIndex] = pos + (element.PosX - bbGroup.Left);
                                    break;
                                case AlignmentType.Right:
                                    newPosX[curIndex] = pos + (element.PosX - bbGroup.Right);
                                    break;
                                case AlignmentType.Top:
                                    newPosY[curIndex] = pos + (element.PosY - bbGroup.Top);
                                    break;

                                case AlignmentType.Bottom:
                                    newPosY[curIndex] = pos + (element.PosY - bbGroup.Bottom);
                                    break;
                            }
                            indices[curIndex] = index;
                            curIndex++;
                        }
                    }
                }

                
                // A single command covers all moved groups.
                var command = new MoveLayoutElementsAbsCommand(layout, indices, newPosX, newPosY, newPosZ, A.RibbonTabSwitcher.FocusSetup);
                _commandManager.RecordCommand(command);
            
        }
    }
}
