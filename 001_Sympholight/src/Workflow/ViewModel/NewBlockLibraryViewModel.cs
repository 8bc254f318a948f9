/*
 * Keeps the block library tree of the workflow editor, with headers, sub-headers and leaf entries,
 * in step with a design-time workflow model. Assigning DesignTimeWorkflowModel subscribes to three
 * of its events and builds the fixed header and sub-header skeleton from its block factories. The
 * handlers then add or remove leaves as target instances and templates come and go. Headers live
 * in _items, which the view sees through FilteredHeaderItems. Visibility is recomputed in full on
 * each filter change and each parent property change: reset the tree, apply template-mode
 * visibility, then apply the text filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Torverex.Base.Collections;
using Sympholight.Common.Commands;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    public sealed class NewBlockLibraryViewModel : AbstractModelBase
    {
        #region Fields

        /// <summary>
        /// Data format under which a dragged library node travels to the workflow view.
        /// </summary>
        public static readonly string DragDropNodePath = typeof(TreeNodeItemBase).FullName;

        /// <summary>
        /// Top-level header nodes. The same collection is given to the root node and wrapped by
        /// FilteredHeaderItems, so adds and clears here show in both.
        /// </summary>
        private readonly ObservableRangeCollection<TreeNodeItemBase> _items;
        private IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private string _filter;
        private ICommand _cancelFilter;
        private ICommand _treeViewItemClick;
        private readonly TreeNodeItem _root;

        #endregion
        #region Constructor

        public NewBlockLibraryViewModel(WorkflowViewModel parent)
        {
            _items = new ObservableRangeCollection<TreeNodeItemBase>();
            
            // The root is never added to _items. AddHeader attaches headers through Root.AddChild
            // and FindHeaderItem later finds them by scanning _items, so both depend on the root's
            // children being this collection.
            _root = new TreeNodeItem("fake", 0, this, Guid.Empty, null, _items, null, null, false, false, "");
            Parent = parent;
            // Any parent property change, whatever its name, reruns the whole filter pass, which
            // reads the parent's IsCurrentTabTemplate.
            Parent.PropertyChanged += OnParentPropertyChanged;

            // An empty filter makes FilterTree skip the text step and apply only the reset and
            // template visibility.
            _filter = string.Empty;

            FilteredHeaderItems = new ReadOnlyObservableCollection<TreeNodeItemBase>(_items);
        }

        #endregion

        #region Public Properties
        public ReadOnlyObservableCollection<TreeNodeItemBase> FilteredHeaderItems { get; private set; }
        public WorkflowViewModel Parent { get; private set; }

        #region Commands
        
        public ICommand TreeViewItemClick
        {
            // Created once on first read. Only a TreeNodeItem parameter toggles expansion; null or
            // any other type does nothing.
            get { return _treeViewItemClick ?? (_treeViewItemClick = new RelayCommand(x
                => {var treeItem = x as TreeNodeItem; if (treeItem != null) treeItem.IsExpanded = !treeItem.IsExpanded; })); }
        }
        
        
        public ICommand CancelFilter { get { return _cancelFilter ?? (_cancelFilter = new RelayCommand(CancelFilterCommand)); } }
        
        #endregion

        public string Filter
        {
            get { return _filter; }
            set
            {
                // Assigning the current string does nothing. A new value is filtered before
                // PropertyChanged is raised.
                if (value != _filter) { _filter = value; FilterTree(_filter); OnPropertyChanged("Filter");}
            }
        }

        public IDesignTimeWorkflowModel DesignTimeWorkflowModel
        {
            get { return _designTimeWorkflowModel; }
            set
            {
                // The check is by reference, so reassigning the same model neither resubscribes
                // nor rebuilds the tree.
                if (!ReferenceEquals(value, _designTimeWorkflowModel))
                {
                    // The previous model's handlers are removed first so that its later events
                    // cannot edit this tree.
                    if (_designTimeWorkflowModel != null)
                    {
                        _designTimeWorkflowModel.TargetInstancesChanged -= DesignTimeWorkflowModel_TargetInstancesChanged;
                        _designTimeWorkflowModel.UsedTargetInstancesChanged -= OnUsedTargetInstancesChanged;
                        _designTimeWorkflowModel.TemplateListChanged -= OnTemplateListChanged;
                    }

                    _designTimeWorkflowModel = value;
                    if (_designTimeWorkflowModel != null)
                    {
                        _designTimeWorkflowModel.TargetInstancesChanged += DesignTimeWorkflowModel_TargetInstancesChanged;
                        _designTimeWorkflowModel.UsedTargetInstancesChanged += OnUsedTargetInstancesChanged;
                        _designTimeWorkflowModel.TemplateListChanged += OnTemplateListChanged;
                        // This builds the factory skeleton into _items. A header that is already
                        // present is found by name and reused.
                        InitBlockLibrary();
                    }
                    else
                    {
                        // With no model, every header is disposed and dropped.
                        ClearItems();
                    }

                    OnPropertyChanged("DesignTimeWorkflowModel");
                }
            }
        }

        #endregion
        #region Private Properties

        private TreeNodeItem Root => _root;

        #endregion


        #region Commands

        private void OnParentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            FilterTree(_filter);
        }

        /// <summary>
        /// First, each second-level node flagged OnlyShowOnTemplateEditing gets templateVisible.
        /// Then, under the "System" header, template nodes get the opposite value. For example,
        /// with templateVisible true, a template leaf is hidden.
        /// </summary>
        private void TemplateVisibilityToggle(bool templateVisible)
        {
            List<TreeNodeItemBase> items = GetItemsShownOnlyInTemplateMode();
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].IsVisible = templateVisible;
            }

            TreeNodeItem systemHeader = FindHeaderItem("System");
            if (systemHeader != null)
            {
                for (int i = 0; i < systemHeader.ChildrenCount; ++i)
                {
                    var subHeader = systemHeader.Children[i];
                    if (subHeader.ChildrenCount == 0)
                    {
                        bool subHeaderShouldBeVisible = false;
                        if (subHeader.IsTemplate)
                        {
                            // A childless template sub-header is shown only outside template mode.
                            subHeader.IsVisible = templateVisible == false;
                        }

                        if (subHeader.IsVisible)
                        {
                            subHeaderShouldBeVisible = true;
                        }

                        // For a childless sub-header this keeps the visibility it has after the
                        // template check, so non-template ones are left unchanged.
                        subHeader.IsVisible = subHeaderShouldBeVisible == true;
                    }
                    else
                    {
                        bool subHeaderShouldBeVisible = false;
                        for (int x = 0; x < subHeader.ChildrenCount; ++x)
                        {
                            if (subHeader.Children[x].IsTemplate)
                            {
                                subHeader.Children[x].IsVisible = templateVisible == false;
                            }

                            // This tracks whether any child is hidden after this pass, whether it
                            // is a template or not.
                            if (subHeader.Children[x].IsVisible == false)
                            {
                                subHeaderShouldBeVisible = true;
                            }
                        }

                        // A sub-header with children stays visible only when none of its children
                        // is hidden. One hidden template leaf hides its whole sub-header.
                        subHeader.IsVisible = subHeaderShouldBeVisible == false;
                    }
                }
            }
        }

        /// <summary>
        /// Only the children of each header are scanned. Nodes deeper than the second level are not
        /// collected even if flagged.
        /// </summary>
        private List<TreeNodeItemBase> GetItemsShownOnlyInTemplateMode()
        {
            List<TreeNodeItemBase> items = new List<TreeNodeItemBase>();
            for (int i = 0; i < _items.Count; ++i)
            {
                for (int x = 0; x < _items[i].Children.Count; ++x)
                {
                    if (_items[i].Children[x].OnlyShowOnTemplateEditing)
                    {
                        items.Add(_items[i].Children[x]);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Every template goes under the "System" header, with its Category as the sub-header or
        /// "No Category" when that is empty. Removals run before additions. Elements are cast
        /// directly, so any element that is not a PersistentWorkflowTemplate throws
        /// InvalidCastException. Afterwards, template visibility is reapplied for the parent's
        /// current tab.
        /// </summary>
        private void OnTemplateListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; ++i)
                {
                    PersistentWorkflowTemplate item = (PersistentWorkflowTemplate) e.OldItems[i];

                    string category = !string.IsNullOrEmpty(item.Category) ? item.Category : "No Category";

                    // Because a template id is passed, the leaf is matched by TemplateId and the
                    // display name plays no part.
                    RemoveTemplateFromTree(new HierarchyElement("System", category, 0, 0, item.Name, "", false, false, false),
                        item.TemplateId);
                }
            }

            if (e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; ++i)
                {
                    PersistentWorkflowTemplate item = (PersistentWorkflowTemplate) e.NewItems[i];

                    string category = !string.IsNullOrEmpty(item.Category) ? item.Category : "No Category";

                    // New template nodes use sort order 1 for both the header and the block.
                    AddTemplateToTree(new HierarchyElement("System", category, 1, 1, item.Name, "", false, false, false), item.Type,
                        item.TemplateId);
                }
            }

            TemplateVisibilityToggle(Parent.IsCurrentTabTemplate);
        }


        /// <summary>
        /// The header and sub-header are created when missing. The leaf is added only if no child
        /// of the sub-header has the same display name. A second template with the same name and
        /// category therefore gets no node of its own.
        /// </summary>
        private void AddTemplateToTree(HierarchyElement hierarchyElement, IBlockType blockType, Guid templateId)
        {
            string categoryName = hierarchyElement.Category;
            string subCategoryName = hierarchyElement.SubCategory;
            int categorySortOrder = hierarchyElement.CategorySortOrder;
            int blockSortOrder = hierarchyElement.BlockSortOrder;
            string displayName = hierarchyElement.DisplayName;
            string toolTip = hierarchyElement.ToolTip;

            TreeNodeItem categoryNode = FindHeaderItem(categoryName) ?? AddHeader(categoryName, categorySortOrder);
            TreeNodeItem subCategoryNode =FindSubHeader(categoryNode, subCategoryName); 
            if (subCategoryNode == null)
            {
                subCategoryNode = new TreeNodeItem(subCategoryName, blockSortOrder, this, Guid.Empty, categoryNode, null, null, null, false, false, "");
                categoryNode.AddChild(subCategoryNode);
            }
            
            TreeNodeItemBase templateNode = FindChildTemplateItem(subCategoryNode, displayName);
            if (templateNode == null)
            {
                templateNode = new TreeNodeLeafItem(displayName, blockSortOrder, this, templateId, false, null, subCategoryNode, blockType, false, false, toolTip);
                subCategoryNode.AddChild(templateNode);
            }
        }

        /// <summary>
        /// The leaf is found by template id. Its sub-header is removed and disposed once it becomes
        /// empty, but the header is kept even when empty. Any level that is missing ends the method
        /// quietly.
        /// </summary>
        private void RemoveTemplateFromTree(HierarchyElement hierarchyElement, Guid templateId)
        {
            TreeNodeItem categoryNode = FindHeaderItem(hierarchyElement.Category);
            if (categoryNode != null)
            {
                TreeNodeItem subCategoryNode = FindSubHeader(categoryNode, hierarchyElement.SubCategory);
                if(subCategoryNode != null)
                {
                    var item = FindChildTemplateItem(subCategoryNode, hierarchyElement.DisplayName, templateId);
                    if (item != null)
                    {
                        subCategoryNode.RemoveChild(item);
                        // The count is checked after the leaf has been removed, so removing the
                        // last leaf also drops the sub-header.
                        if (subCategoryNode.ChildrenCount == 0)
                        {
                            categoryNode.RemoveChild(subCategoryNode);
                            subCategoryNode.Dispose();
                        }

                        item.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first new or old element is examined, and it must be a Tuple of name and block
        /// type. Adding clears IsChecked on the matching leaf and removing sets it. The outer loop
        /// repeats the same lookup and returns on the first hit, and it does nothing when _items is
        /// empty. Other actions are ignored.
        /// </summary>
        private void OnUsedTargetInstancesChanged(object sender, TargetInstanceCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < _items.Count; ++i)
                    {
                        var tuple = e.NewItems[0] as Tuple<string, IBlockType>;
                        if(tuple != null)
                        {
                            TreeNodeLeafItem item = Root.FindLeaf(tuple.Item1, tuple.Item2);
                            if (item != null)
                            {
                                item.IsChecked = false;
                                return;
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < _items.Count; ++i)
                    {
                        var tuple = e.OldItems[0] as Tuple<string, IBlockType>;
                        if(tuple != null)
                        {
                            TreeNodeLeafItem item = Root.FindLeaf(tuple.Item1, tuple.Item2);
                            if (item != null)
                            {
                                item.IsChecked = true;
                                return;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// For each visible factory, a header and a sub-header are created if missing, carrying the
        /// factory's manufactured type, template-only flag and tooltip. No leaves are made here;
        /// they come from target instances and templates.
        /// </summary>
        private void ConstructFixedHierarchy()
        {
            foreach(DesignTimeBlockFactory item in _designTimeWorkflowModel.BlockFactories)
            {
                if(item.VisualHierarchy.IsVisible)
                {
                    string categoryName = item.VisualHierarchy.Category;
                    string subCategoryName = item.VisualHierarchy.SubCategory;
                    string toolTip = item.VisualHierarchy.ToolTip;
                    int categorySortOrder = item.VisualHierarchy.CategorySortOrder;
                    int blockSortOrder = item.VisualHierarchy.BlockSortOrder;
                    bool showSubHeaderOnlyInTemplateMode = item.VisualHierarchy.ShowSubHeaderOnlyInTemplateMode;
                    TreeNodeItem categoryNode = FindHeaderItem(categoryName) ?? AddHeader(categoryName, categorySortOrder);
                    TreeNodeItemBase subCategoryNode = FindSubHeader(categoryNode, subCategoryName);
                    if (subCategoryNode == null)
                    {
                        subCategoryNode = new TreeNodeItem(subCategoryName, blockSortOrder, this, Guid.Empty, categoryNode, null, null, item.ManufacturedType, false, showSubHeaderOnlyInTemplateMode, toolTip);
                        categoryNode.AddChild(subCategoryNode);
                    }
                }
            }
        }

        /// <summary>
        /// The sort order is only handed to the new node. It is appended to the root, and no
        /// ordering is done here.
        /// </summary>
        private TreeNodeItem AddHeader(string categoryName, int categorySortOrder)
        {
            TreeNodeItem treeNodeItem = new TreeNodeItem(categoryName, categorySortOrder, this, Guid.Empty, Root,
                null, null, null, false, false, "");
            Root.AddChild(treeNodeItem);
            return treeNodeItem;
        }

        /// <summary>
        /// Elements are cast directly and null entries are skipped. Replace is handled as removal
        /// of the old instances, then addition of the new ones.
        /// </summary>
        private void DesignTimeWorkflowModel_TargetInstancesChanged(object sender,
            TargetInstanceCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        var item = (TargetInstance) e.NewItems[i];
                        if (item != null)
                        {
                            UpdateAdded(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:

                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        var item = (TargetInstance) e.OldItems[i];
                        if (item != null)
                        {
                            UpdateRemoved(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:

                    for (int i = 0; i < e.OldItems.Count; ++i)
                    {
                        var item = (TargetInstance) e.OldItems[i];
                        if (item != null)
                        {
                            UpdateRemoved(item);
                        }
                    }
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        var item = (TargetInstance) e.NewItems[i];
                        if (item != null)
                        {
                            UpdateAdded(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset disposes the whole tree, including the factory skeleton and the
                    // template nodes, not just the instance leaves.
                    ClearItems();
                    break;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The field _filter is read rather than the argument; every caller passes _filter. The
        /// text filter runs last on the upper-cased text, so it acts on the template-mode result.
        /// </summary>
        private void FilterTree(string filter)
        {
            Root.ResetTreeVisibility();
            TemplateVisibilityToggle(Parent.IsCurrentTabTemplate);
            if (!_filter.Equals(string.Empty))
            {
                Root.FilterTree(_filter.ToUpper());
            }
        }

        private void InitBlockLibrary()
        {
            ConstructFixedHierarchy();
            FilterTree(_filter);
            // This runs after the filter pass, so a freshly built tree shows template-mode
            // visibility until the next filter pass reads the parent's state.
            TemplateVisibilityToggle(true);
        }

        /// <summary>
        /// The first header whose display name equals the argument is returned, by exact
        /// case-sensitive match. Because of the direct cast, a header that is not a TreeNodeItem
        /// would throw.
        /// </summary>
        private TreeNodeItem FindHeaderItem(string categoryName)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (_items[i].DisplayName.Equals(categoryName))
                {
                    return (TreeNodeItem) _items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With an id, children are matched on TemplateId alone. Without one, the first non-leaf
        /// child with the given name is returned. A null node makes the lifted comparison false, so
        /// the method returns null.
        /// </summary>
        private static TreeNodeItem FindSubHeader(TreeNodeItem nodeItem, string subCategory, Guid? templateId = null)
        {
            for (int i = 0; i < nodeItem?.Children.Count; i++)
            {
                if (templateId != null)
                {
                    var nodeTemplateId = nodeItem.Children[i].TemplateId;
                    if (nodeTemplateId.Equals(templateId))
                    {
                        return (TreeNodeItem) nodeItem.Children[i];
                    }

                    continue;
                }

                if (nodeItem.Children[i].DisplayName.Equals(subCategory) && !(nodeItem.Children[i] is TreeNodeLeafItem))
                {
                    return (TreeNodeItem) nodeItem.Children[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The matching rules are those of FindSubHeader, without the leaf check. A match that is
        /// not a TreeNodeLeafItem yields null through the as-cast and ends the search.
        /// </summary>
        private static TreeNodeLeafItem FindChildTemplateItem(TreeNodeItem nodeItem, string subCategory, Guid? templateId = null)
        {
            for (int i = 0; i < nodeItem?.Children.Count; i++)
            {
                if (templateId != null)
                {
                    var nodeTemplateId = nodeItem.Children[i].TemplateId;
                    if (nodeTemplateId.Equals(templateId))
                    {
                        return nodeItem.Children[i] as TreeNodeLeafItem;
                    }
                    continue;
                }

                if (nodeItem.Children[i].DisplayName.Equals(subCategory))
                {
                    return nodeItem.Children[i] as TreeNodeLeafItem;
                }
            }

            return null;
        }

        /// <summary>
        /// A new leaf is always appended, with no duplicate check, so adding the same instance
        /// twice gives two leaves. Instance leaves carry an empty template id and take their
        /// checkbox flag from the instance's hierarchy.
        /// </summary>
        private void UpdateAdded(TargetInstance targetInstance)
        {
            string categoryName = targetInstance.TreeHierarchy.Category;
            string subCategoryName = targetInstance.TreeHierarchy.SubCategory;
            string displayname = targetInstance.TreeHierarchy.DisplayName;
            int categorySortOrder = targetInstance.TreeHierarchy.CategorySortOrder;
            int blockSortOrder = targetInstance.TreeHierarchy.BlockSortOrder;
            bool showSubHeaderOnlyInTemplateMode = targetInstance.TreeHierarchy.ShowSubHeaderOnlyInTemplateMode;

            TreeNodeItem categoryNode = FindHeaderItem(categoryName) ?? AddHeader(categoryName, categorySortOrder);
            TreeNodeItem subCategoryNode = FindSubHeader(categoryNode, subCategoryName);
            if (subCategoryNode == null)
            {
                // A new sub-category takes its template-only flag in the same argument position
                // as the one ConstructFixedHierarchy uses.
                subCategoryNode = new TreeNodeItem(subCategoryName, blockSortOrder, this, Guid.Empty, categoryNode, null, null, targetInstance.BlockType, false, showSubHeaderOnlyInTemplateMode, "");
                categoryNode.AddChild(subCategoryNode);
            }
            
            subCategoryNode.AddChild(new TreeNodeLeafItem(displayname, blockSortOrder, this, Guid.Empty, false, targetInstance, subCategoryNode, targetInstance.BlockType, targetInstance.TreeHierarchy.ShowCheckBoxOnLeafItem, showSubHeaderOnlyInTemplateMode, ""));
        }

        /// <summary>
        /// The search restarts from the root after each removal until no leaf refers to the
        /// instance, so duplicates all go. Sub-headers and headers left empty stay in the tree.
        /// </summary>
        private void UpdateRemoved(TargetInstance targetInstance)
        {
            while (true)
            {
                TreeNodeLeafItem leaf = Root.FindLeaf(targetInstance);
                if (leaf != null)
                {
                    leaf.Parent.RemoveChild(leaf);
                    leaf.Dispose();
                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Each header is disposed while still in the collection, then the collection is emptied.
        /// </summary>
        private void ClearItems()
        {
            for (int i = 0; i < _items.Count; ++i)
            {
                _items[i].Dispose();
            }
            _items.Clear();
        }

        /// <summary>
        /// The setter refilters only if the filter was not already empty; the explicit call also
        /// refilters when it was.
        /// </summary>
        private void CancelFilterCommand(object state)
        {
            Filter = string.Empty;
            FilterTree(_filter);
        }
        #endregion
    }
}
