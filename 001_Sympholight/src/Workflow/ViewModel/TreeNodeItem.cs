using System;
using Torverex.Base.Collections;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// A branch of the block library tree (category or sub-category header); the blocks are its
    /// <see cref="TreeNodeLeafItem" /> children.
    /// </summary>
    public class TreeNodeItem : TreeNodeItemBase
    {
        public TreeNodeItem(
            string displayName,
            int sortOrder,
            NewBlockLibraryViewModel libraryViewModel,
            Guid templateId,
            TreeNodeItem parent,
            ObservableRangeCollection<TreeNodeItemBase> children,
            TargetInstance targetInstance,
            IBlockType type,
            bool canDragDrop,
            bool onlyShowOnTemplateEdit,
            string toolTip)
            : base(displayName, sortOrder, libraryViewModel, templateId, canDragDrop, targetInstance, type,
                   parent, children, onlyShowOnTemplateEdit, toolTip)
        {
        }

        /// <summary>
        /// Collapses every child but the given one, and so on up to the root, so only the path to
        /// the given node stays open.
        /// </summary>
        public void CollapseSiblings(TreeNodeItemBase child)
        {
            for (int i = 0; i < Children.Count; ++i)
            {
                if (Children[i] != child)
                {
                    Children[i].IsExpanded = false;
                }
            }
            Parent?.CollapseSiblings(this);
        }
    }
}
