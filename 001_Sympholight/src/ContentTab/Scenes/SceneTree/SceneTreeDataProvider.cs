/*
 * Flattens a tree of LayoutTreeItemVM nodes into one observable list in display order, where each
 * node's visible descendants follow it and are recognized by a higher Level. The constructor fills
 * the list from SceneTreeData.Elements, and any change to that root collection clears and rebuilds
 * the whole list. Each listed node is watched through PropertyChanged. An IsExpanded change
 * inserts or removes that node's descendants, and a Children change on an expanded node replaces
 * its visible subtree in place. Handlers are detached when nodes leave the list.
 */
using Torverex.Base.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneTree;

internal sealed class SceneTreeDataProvider : INotifyPropertyChanged
{
    /// <summary>
    /// A node's visible descendants sit directly after it, up to the next entry whose Level is not
    /// greater than the node's.
    /// </summary>
    private readonly ObservableRangeCollection<LayoutTreeItemVM> _allElements;
    private readonly SceneTreeData _sceneTreeData;

    [NotifyPropertyChangedInvocator]
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ObservableRangeCollection<LayoutTreeItemVM> AllElements => _allElements;

    public SceneTreeData SceneTreeData => _sceneTreeData;

    // Events
    public event PropertyChangedEventHandler PropertyChanged;

    // Constructors
    public SceneTreeDataProvider(SceneTreeData sceneTreeData)
    {
        _sceneTreeData = sceneTreeData;
        _allElements = [];
        foreach (var element in sceneTreeData.Elements)
        {
            Add(element);
        }
        sceneTreeData.Elements.CollectionChanged += Elements_CollectionChanged;
    }

    // Methods
    private void Elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Handlers are detached before clearing so removed nodes stop updating this list, and Add
        // reattaches one for every node put back.
        foreach (var elem in AllElements)
        {
            elem.PropertyChanged -= ChildEntry_PropertyChanged;
        }
        AllElements.Clear();
        foreach (var element in SceneTreeData.Elements)
        {
            Add(element);
        }
    }

    private void Add(LayoutTreeItemVM element)
    {
        element.PropertyChanged += ChildEntry_PropertyChanged;
        // The root and its expanded descendants are added inside one BeginUpdate/EndUpdate
        // bracket.
        AllElements.BeginUpdate();
        AllElements.Add(element);
        if (element.IsExpanded)
        {
            AddChildEntries(element);
        }
        AllElements.EndUpdate();
    }

    private void AddChildEntries(LayoutTreeItemVM parent)
    {
        var index = AllElements.IndexOf(parent) + 1;
        var count = 0;
        // Children are inserted only if the parent has no visible descendants yet, which stops a
        // repeated expand notification from duplicating them. For example, a Level 1 parent
        // followed by a Level 1 sibling inserts, but one followed by a Level 2 entry skips.
        if (index == AllElements.Count || AllElements[index].Level <= parent.Level)
        {
            foreach (var child in parent.Children)
            {
                child.PropertyChanged += ChildEntry_PropertyChanged;
                AllElements.Insert(index + count, child);
                count++;
            }
            // A second pass recurses only after all children are placed, and each call looks up
            // its child's current index, so grandchildren land after the right child.
            foreach (var child in parent.Children)
            {
                if (child.IsExpanded)
                {
                    AddChildEntries(child);
                }
            }
        }
    }

    private void RemoveChildEntries(LayoutTreeItemVM parent)
    {
        var index = AllElements.IndexOf(parent) + 1;
        var count = 0;
        // For example, a Level 0 parent at 4 followed by Levels 1, 2, 1 and then 0 gives a count
        // of 3.
        while (index + count < AllElements.Count)
        {
            var level = AllElements[index + count].Level;
            if (level <= parent.Level)
            {
                break;
            }
            AllElements[index + count].PropertyChanged -= ChildEntry_PropertyChanged;
            count++;
        }

        _ = AllElements.RemoveRange(index, count);
    }

    /// <summary>
    /// Depth-first order puts each child before its own visible descendants, which matches the
    /// list's layout. Nodes are subscribed as they are collected.
    /// </summary>
    private void ObtainChildren(LayoutTreeItemVM source, List<LayoutTreeItemVM> list)
    {
        if (source.IsExpanded)
        {
            foreach (var child in source.Children)
            {
                child.PropertyChanged += ChildEntry_PropertyChanged;
                list.Add(child);
                ObtainChildren(child, list);
            }
        }
    }

    private void ChildEntry_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var element = (LayoutTreeItemVM)sender;
        var propertyName = e.PropertyName;
        if (propertyName != nameof(LayoutTreeItemVM.Children))
        {
            if (propertyName != nameof(LayoutTreeItemVM.IsExpanded))
            {
                return;
            }
            if (element.IsExpanded)
            {
                AllElements.BeginUpdate();
                AddChildEntries(element);
                AllElements.EndUpdate();
            }
            else
            {
                // Collapsing removes every deeper entry after the node, not just its direct
                // children.
                RemoveChildEntries(element);
            }
        }
        else if (element.IsExpanded)
        {
            // When a node's children change, an expanded node rebuilds its visible subtree from
            // its current children in one replace.
            DeleteAndRecreateChildEntries(element);
        }
    }

    private void DeleteAndRecreateChildEntries(LayoutTreeItemVM parent)
    {
        var list = new List<LayoutTreeItemVM>();
        var index = AllElements.IndexOf(parent) + 1;
        var num = 0;
        // This uses the same scan as RemoveChildEntries to detach and count the old visible
        // descendants.
        while (index + num < AllElements.Count)
        {
            var level = AllElements[index + num].Level;
            if (level <= parent.Level)
            {
                break;
            }
            AllElements[index + num].PropertyChanged -= ChildEntry_PropertyChanged;
            num++;
        }
        ObtainChildren(parent, list);
        // The old range is swapped for the newly collected subtree in one call. An empty list
        // simply removes it.
        _ = AllElements.ReplaceRange(index, num, list);
    }
}
