/*
 * Flattens a hierarchical tree of show elements into one list for a tree list box, and lets users
 * merge layout groups by dragging them onto group rows. Each expanded node's descendants sit
 * directly after it in AllElements, in depth-first order, and a row's Level marks its depth. Every
 * visible row's PropertyChanged is hooked, so expanding, collapsing or selecting a node inserts,
 * removes or rebuilds the block of deeper rows after it. A structural change to the source
 * collection rebuilds the whole list. The constructor also mirrors the source's selection into
 * SelectedElements, and when exactly one layout element is selected it asks the window to show
 * that element's component tree.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torverex.Base.Collections;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.Commands.Layouts;
using JetBrains.Annotations;
using log4net;

#endregion

namespace Sympholight.ShowDeviceTree
{
    internal sealed class ShowDeviceTreeData : INotifyPropertyChanged
    {
        private readonly ShowTreeDataModel window;
        private readonly ShowTreeData showTreeData;
        private readonly TreeListBox treeListBox;
        private readonly ICommandManager commandManager;
        private readonly SelectionManager selectionManager;
        private readonly Commands.CommandManager.FocusDelegate focusDelegate;

        /// <summary>
        /// Group row that is currently showing a merge indicator during a drag; its CanMerge is
        /// reset to null when the pointer moves to another row, the drag is cancelled or the items
        /// are dropped.
        /// </summary>
        private GroupShowElement mergeTarget;
        private readonly ObservableRangeCollection<ShowElement> allElements;
        private ObservableRangeCollection<ShowElement> selectedElements;

        public ShowDeviceTreeData(ShowTreeDataModel window, ShowDeviceTree.ShowTreeData showTreeData, TreeListBox treeListBox, ICommandManager commandManager, SelectionManager selectionManager, Commands.CommandManager.FocusDelegate focusDelegate)
        {
            this.window = window;
            allElements = new ObservableRangeCollection<ShowElement>();
            this.showTreeData = showTreeData;
            this.treeListBox = treeListBox;
            // Top-level elements are added and their expanded subtrees laid out before the
            // collection-change handler is attached, so this first fill raises no rebuild.
            foreach (ShowElement element in this.showTreeData.Elements)
                AddNode(element);
            ((INotifyCollectionChanged)this.showTreeData.Elements).CollectionChanged += OnShowDeviceTreeChanged;

            // handle drag-n-drop
            this.treeListBox.Drop += OnElementDropped;
            this.treeListBox.DragOver += OnElementDraggedOver;
            this.treeListBox.ListBox.DragOperationCancelled += OnDragOperationCanceled;

            SelectedElements = new ObservableRangeCollection<ShowElement>();
            this.showTreeData.SelectedElementsChanged += UpdateSelectedItems;

            this.showTreeData.EnterEditMode += EnterEditMode;

            // Lets the list box bind to AllElements and SelectedElements.
            this.treeListBox.DataContext = this;

            // These three are used only when groups are merged.
            this.commandManager = commandManager;
            this.selectionManager = selectionManager;
            this.focusDelegate = focusDelegate;
        }

        public ObservableRangeCollection<ShowElement> AllElements => allElements;

        public ObservableRangeCollection<ShowElement> SelectedElements { get => selectedElements; set => selectedElements = value; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public void RemoveNode(ShowElement node)
        {
            // The descendant block is the run of rows after the node with a greater Level. For
            // example, a node at index 3 with Level 1, followed by rows of Level 2, 3 and 1, gives
            // start 4 and count 2, so rows 4 and 5 are unhooked and removed.
            var start = AllElements.IndexOf(node) + 1;
            var count = 0;
            while (start + count < AllElements.Count && AllElements[start + count].Level > node.Level)
            {
                AllElements[start + count].PropertyChanged -= OnNodeChanged;
                count++;
            }
            AllElements.RemoveRange(start, count);
        }

        public void RefreshNode(ShowElement node)
        {
            // Measures the descendant block the same way as RemoveNode, then swaps it in one
            // ReplaceRange for a freshly built depth-first list. This catches children that
            // changed while the node stayed expanded.
            var start = AllElements.IndexOf(node) + 1;
            var count = 0;
            while (start + count < AllElements.Count && AllElements[start + count].Level > node.Level)
            {
                AllElements[start + count].PropertyChanged -= OnNodeChanged;
                count++;
            }

            List<ShowElement> descendants = new List<ShowElement>();
            UpdateChildNode(node, descendants);
            AllElements.ReplaceRange(start, count, descendants);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void GroupLayoutGroups([NotNull] IList<LayoutGroup> groups, LayoutGroup targetGroup, bool copy)
        {
            // Returns without recording anything when the groups can't merge into the target, or
            // into a new group when there is no target.
            if (!AreMergeable(groups, targetGroup))
                return;

            // Fixture ids from every dragged group are pooled, in group order, into one array for
            // the command.
            var fixtureIds = new List<int>();
            foreach (var group in groups)
                fixtureIds.AddRange(group.Items);

            try
            {
                // All commands below are recorded within one transaction.
                using (commandManager.CreateTransaction("Group_Layout_GroupsMsg", "Group_Layout_GroupsDesc"))
                {
                    // When copying, only the wildcard groups among the dragged ones are duplicated
                    // first.
                    if (copy)
                        window.DuplicateLayoutGroups(groups.Where(a => a.IsWildcardGroup == true).ToArray());

                    // With no target, a new group is created in the first group's layout holding
                    // every pooled fixture id.
                    if (targetGroup == null)
                    {
                        int[] ids = fixtureIds.ToArray();
                        commandManager.RecordCommand(new CreateLayoutGroupCommand(groups.First().Layout, ids, selectionManager, default, default, focusDelegate));
                    }
                    else
                        commandManager.RecordCommand(new AddFixturesToLayoutGroupCommand(targetGroup, fixtureIds.ToArray(), "Group_AddToGroup" + targetGroup.Name, focusDelegate));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a failed drop leaves the UI running.
                LogManager.GetLogger("Sympholight.ShowDeviceTreeData", "GroupLayoutGroups").Error("Exception thrown while grouping", ex);
            }
        }

        internal void GroupLayoutGroups([NotNull] IList<LayoutGroup> groups, LayoutGroup targetGroup)
        {
            // if ctrl key is down, we are copying not moving
            bool copy = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            GroupLayoutGroups(groups, targetGroup, copy);
        }

        internal void EnterEditMode([NotNull] ShowElement element)
        {
            treeListBox?.ListBox.EnableEditMode(element);
        }


        private void OnDragOperationCanceled()
        {
            if (mergeTarget != null)
                mergeTarget.CanMerge = null;
        }


        private void OnElementDraggedOver([NotNull] object sender, [NotNull] DragEventArgs e)
        {
            // Only drags that carry data in the ShowTreeData.drag format are handled.
            object data = e.Data.GetData(ShowTreeData.drag);
            if (data != null)
            {
                // The drop target is taken from the TextBlock under the pointer, so only a text
                // hit on a group row counts.
                GroupShowElement target = (e.OriginalSource as TextBlock)?.DataContext as GroupShowElement;
                if (target != mergeTarget && mergeTarget != null)
                    mergeTarget.CanMerge = null;

                mergeTarget = target;

                if (target == null)
                    return;

                var groups = data as IList<LayoutGroup>;
                // CanMerge is three-state: null shows no indicator, and true or false shows
                // whether dropping here would merge.
                target.CanMerge = AreMergeable(groups, target.Group);
            }
        }


        private void OnElementDropped([NotNull] object sender, [NotNull] DragEventArgs e)
        {
            // The indicator is cleared before the drop is handled, whatever the outcome.
            if (mergeTarget != null)
            {
                mergeTarget.CanMerge = null;
                mergeTarget = null;
            }

            object data = e.Data.GetData(ShowTreeData.drag);
            if (data != null)
            {
                TextBlock textBlock = e.OriginalSource as TextBlock;
                var groups = data as IList<LayoutGroup>;
                // Only drops of one or more groups onto a group row start a merge.
                if (textBlock?.DataContext is GroupShowElement target && groups != null && groups.Count > 0)
                    GroupLayoutGroups(groups, target.Group);
            }
        }


        [UsedImplicitly]
        internal static bool AreMergeable(ICollection<LayoutGroup> groups)
        {
            // Without a target at least two groups are needed. All must share the first group's
            // function class and layout.
            if (groups == null || groups.Count <= 1) return false;
            var first = groups.First();
            if (first == null) return false;
            return groups.All(a => a.FunctionClass == first.FunctionClass && a.Layout == first.Layout);
        }

        [UsedImplicitly]
        internal static bool AreMergeable([NotNull] IList<LayoutGroup> groups, [CanBeNull] LayoutGroup targetGroup)
        {
            // With a target, each dragged group must match the target's function class and layout
            // and must not be the target itself (same ID). An empty list passes this branch.
            if (targetGroup != null)
            {
                IDeviceFunctionClass functionClass = targetGroup.FunctionClass;
                foreach (var group in groups)
                    if (group.FunctionClass != functionClass || group.ID == targetGroup.ID || group.Layout != targetGroup.Layout)
                        return false;
                return true;
            }
            return AreMergeable(groups);
        }

        private void AddNode(ShowElement node)
        {
            node.PropertyChanged += OnNodeChanged;

            // BeginUpdate and EndUpdate batch the node and its expanded subtree into a single list
            // update.
            AllElements.BeginUpdate();
            AllElements.Add(node);
            if (node.IsExpanded)
                AddChildNode(node);
            AllElements.EndUpdate();

            OnPropertyChanged("AllElements");
        }

        private void AddChildNode(ShowElement node)
        {
            // The guard skips insertion when the next row is already deeper, meaning the children
            // are already shown. Without it a repeated expand would duplicate them.
            var start = AllElements.IndexOf(node) + 1;
            var count = 0;
            if (start == AllElements.Count || AllElements[start].Level <= node.Level)
            {
                // Direct children go in first, in order, right after the node.
                foreach (ShowElement child in node.Children)
                {
                    child.PropertyChanged += OnNodeChanged;
                    AllElements.Insert(start + count, child);
                    count++;
                }

                // Each expanded child then places its own children right after itself. At that
                // point the next row is a sibling or the end of the list, so the guard passes and
                // depth-first order builds up.
                foreach (ShowElement child in node.Children)
                    if (child.IsExpanded)
                        AddChildNode(child);
            }
        }

        /// <summary>
        /// Collects the node's visible descendants depth-first and hooks each one. Children of a
        /// collapsed node are not collected.
        /// </summary>
        private void UpdateChildNode(ShowElement node, List<ShowElement> descendants)
        {
            if (node.IsExpanded)
            {
                foreach (ShowElement child in node.Children)
                {
                    child.PropertyChanged += OnNodeChanged;
                    descendants.Add(child);
                    UpdateChildNode(child, descendants);
                }
            }
        }

        private void OnNodeChanged([NotNull] object sender, [NotNull] PropertyChangedEventArgs e)
        {
            ShowElement node = (ShowElement)sender;

            // Other property changes don't affect which rows are shown.
            switch (e.PropertyName)
            {
                case "IsExpanded":
                    // Expanding inserts the subtree in one batch. Collapsing removes every deeper
                    // row after the node, including rows of expanded grandchildren.
                    if (node.IsExpanded)
                    {
                        AllElements.BeginUpdate();
                        AddChildNode(node);
                        AllElements.EndUpdate();
                    }
                    else
                        RemoveNode(node);
                    break;
                case "IsSelected":
                    // A change of selection rebuilds the visible descendants of an expanded node.
                    // A collapsed node has none to rebuild.
                    if (node.IsExpanded)
                        RefreshNode(node);
                    break;
            }
        }

        private void OnShowDeviceTreeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every row is unhooked here before ReplaceRange drops the deeper rows from the list,
            // and AddChildNode subscribes them again when they are re-added.
            for (int i = 0; i < AllElements.Count; i++)
                AllElements[i].PropertyChanged -= OnNodeChanged;

            // Only top-level elements are hooked here. Deeper rows are hooked by AddChildNode as
            // they are re-added.
            foreach (ShowElement element in showTreeData.Elements)
                element.PropertyChanged += OnNodeChanged;

            AllElements.BeginUpdate();
            AllElements.ReplaceRange(showTreeData.Elements);
            foreach (ShowElement node in showTreeData.Elements)
                if (node.IsExpanded)
                    AddChildNode(node);
            AllElements.EndUpdate();

            OnPropertyChanged("AllElements");
        }

        private void UpdateSelectedItems(List<ShowElement> selection)
        {
            // The contents of the bound collection are replaced rather than the collection object,
            // so bindings keep the same instance.
            SelectedElements.ReplaceRange(selection);

            UpdateComponentTree();
        }

        private void UpdateComponentTree()
        {
            // Non-layout elements in the selection are ignored. For example, a selection of one
            // layout element and two group rows still shows that layout element, while two layout
            // elements set singleFixture back to null and nothing is shown.
            bool hasFixture = false;
            LayoutShowElement singleFixture = null;

            foreach (ShowElement element in SelectedElements)
            {
                if (element is LayoutShowElement layoutElement)
                {
                    if (!hasFixture)
                    {
                        singleFixture = layoutElement;
                        hasFixture = true;
                    }
                    else
                        singleFixture = null;
                }
            }

            if (singleFixture != null)
                window.ShowFixtureComponentTree(singleFixture);
        }
    }
}
