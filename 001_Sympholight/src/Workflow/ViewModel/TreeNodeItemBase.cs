/*
 * Base node of a block library tree view. Each node holds a display name, a sort order, an
 * optional template id, a block type and a child collection, and raises change notifications for
 * binding. AddChild keeps children ordered by CompareTo. Recursive helpers find leaves by target
 * instance or by id and type, hide nodes that don't match a search text, and collapse other
 * branches when a node is selected. A node follows its target instance's name through
 * DisplayNameChanged until it is disposed. Template nodes expose delete and edit commands that
 * defer to the library view model's parent.
 */
using System;
using System.Windows.Input;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Sympholight.MessageBoxThemed;
using Sympholight.Common.Commands;
using Sympholight.Properties;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
	public abstract class TreeNodeItemBase : AbstractModelBase, IDisposable, IComparable
	{
		private string _displayName;
		protected readonly TargetInstance _targetInstance;
		private bool _isVisible;
		private bool _isDisposed;
		private bool _isSelected;
		private ICommand _deleteTemplate;
		private ICommand _editTemplate;

		protected TreeNodeItemBase(string displayName, 
								   int sortOrder, 
								   NewBlockLibraryViewModel libraryViewModel,
								   Guid templateId,
		                           bool canDragDrop,
		                           TargetInstance targetInstance, 
								   IBlockType type,
								   TreeNodeItem parent,
		                           ObservableRangeCollection<TreeNodeItemBase> children, 
                                   bool onlyShowOnTemplateEdit,
		                           string toolTip)
		{
			// The name goes through the property, so a null name leaves it unset. IsVisible starts
			// true and raises its notification, because the field defaults to false.
			DisplayName = displayName;
			IsVisible = true;
			_targetInstance = targetInstance;
			_type = type;
			_canDragDrop = canDragDrop;
			_viewModel = libraryViewModel;
			_sortOrder = sortOrder;
			_templateId = templateId;
			Parent = parent;
			_toolTip = toolTip;
			
			// A null collection is replaced by an empty one, so Children is never null.
			if (children == null)
			{
				children = new ObservableRangeCollection<TreeNodeItemBase>();
			}
			_children = children;

			if (_targetInstance != null)
			{
				// The handler is removed in Dispose; until then the target instance's event holds
				// a reference to this node.
				_targetInstance.DisplayNameChanged += NameChanged;
			}

			_onlyShowOnTemplateEdit = onlyShowOnTemplateEdit;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The _isDisposed flag makes repeated calls do nothing. After disposal, writes to
		/// IsVisible, IsExpanded and IsSelected are ignored. Children are disposed only when this
		/// node has a target instance.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (!_isDisposed)
			{
				if (isDisposing && _targetInstance != null)
				{
					_targetInstance.DisplayNameChanged -= NameChanged;

					for (var i = 0; i < Children.Count; ++i)
					{
						Children[i].Dispose();
					}
				}
				_isDisposed = true;
			}
		}

		private readonly int _sortOrder;
		private readonly NewBlockLibraryViewModel _viewModel;
		private readonly string _toolTip;
		public NewBlockLibraryViewModel ViewModel => _viewModel;
		public string ToolTip => _toolTip;
		public bool ShowToolTip => ToolTip != string.Empty;

		public ICommand DeleteTemplate
		{
			get
			{
				// Each command is created on first read and then cached.
				return _deleteTemplate ?? (_deleteTemplate =
					new RelayCommand(ExecuteDeleteTemplate, CanDeleteTemplateCommand));
			}
		}

		public ICommand EditTemplate
		{
			get
			{
				return _editTemplate ?? (_editTemplate =
					new RelayCommand(ExecuteEditTemlate, CanEditTemplateCommand));
			}
		}

		private readonly Guid _templateId;
		/// <summary>
		/// An empty Guid marks a node that is not a template.
		/// </summary>
		public bool IsTemplate => TemplateId != Guid.Empty;
		public Guid TemplateId => _templateId;

		private TreeNodeItem _parent;
		public TreeNodeItem Parent { get { return _parent; } set { _parent = value; } }

		private readonly ObservableRangeCollection<TreeNodeItemBase> _children;
		public ObservableRangeCollection<TreeNodeItemBase> Children => _children;
		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				// A null or unchanged name is ignored and raises no notification.
				if (value != null && value != _displayName)
				{
					_displayName = value;
					OnPropertyChanged("DisplayName");
				}
			}
		}

		private readonly IBlockType _type;
		public IBlockType BlockType => _type;

		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if (value != _isVisible && !_isDisposed)
				{
					_isVisible = value;
					OnPropertyChanged("IsVisible");
				}
			}
		}

		private readonly bool _onlyShowOnTemplateEdit;
		public bool OnlyShowOnTemplateEditing => _onlyShowOnTemplateEdit;

		private readonly bool _canDragDrop;
		public bool CanDragDrop => _canDragDrop;

		private bool _isExpanded;
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				if (value != _isExpanded && !_isDisposed)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (value != _isSelected && !_isDisposed)
				{
					// Selecting a node expands it and asks the parent to collapse every other
					// branch up the tree, so only the path to this node stays open. Deselecting
					// collapses nothing.
					if (value)
					{
						IsExpanded = true;
						Parent?.CollapseSiblings(this);
					}
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public string TargetId => _targetInstance?.Id;
		public bool ShowChildrenCount => Children.Count > 0;
		public int ChildrenCount => Children.Count;

		public void AddChild(TreeNodeItemBase item)
		{
			// The loop stops at the first child that doesn't sort before the item, which keeps the
			// order. For example, with sort orders 1, 3 and 5, a new 3 goes in at index 1, before
			// the existing 3.
			var i = 0;
			for (; i < Children.Count && Children[i].CompareTo(item) < 0; ++i)
			{
			};
			Children.Insert(i, item);
			OnPropertyChanged("ChildCount");
			OnPropertyChanged("ShowChildrenCount");
		}

		public void RemoveChild(TreeNodeItemBase item)
		{
			Children.Remove(item);
			OnPropertyChanged("ChildCount");
			OnPropertyChanged("ShowChildrenCount");
		}

		/// <summary>
		/// Returns the first child whose name equals the given one by ordinal, case-sensitive
		/// comparison, or null if none matches. Only direct children are searched.
		/// </summary>
		public TreeNodeItemBase GetChildByName(string displayName)
		{
			for (var i = 0; i < Children.Count; ++i)
			{
				if (Children[i].DisplayName.Equals(displayName))
				{
					return Children[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first search: a childless node with a target id is compared, and any other node is
		/// searched recursively. The first match wins. The cast throws InvalidCastException if a
		/// matching childless node isn't a TreeNodeLeafItem.
		/// </summary>
		public TreeNodeLeafItem FindLeaf(TargetInstance instance)
		{
			for (var i = 0; i < ChildrenCount; ++i)
			{
				if (Children[i].ChildrenCount == 0 && Children[i].TargetId != null)
				{
					if (Children[i].TargetId.Equals(instance.Id))
					{
						return (TreeNodeLeafItem)Children[i];
					}
				}
				else
				{
					var t = Children[i].FindLeaf(instance);
					if (t != null)
					{
						return (TreeNodeLeafItem)t;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as above, but a leaf must also have an equal block type.
		/// </summary>
		public TreeNodeLeafItem FindLeaf(string id, IBlockType type)
		{
			for (var i = 0; i < ChildrenCount; ++i)
			{
				if (Children[i].ChildrenCount == 0)
				{
					if (Children[i].TargetId != null && Children[i].BlockType.Equals(type) && Children[i].TargetId.Equals(id))
					{
						return (TreeNodeLeafItem)Children[i];
					}
				}
				else
				{
					var t = Children[i].FindLeaf(id, type);
					if (t != null)
					{
						return (TreeNodeLeafItem)t;
					}
				}
			}
			return null;
		}

		public int VisibleChildCount()
		{
			var res = 0;
			for (var i = 0; i < ChildrenCount; ++i)
			{
				if (Children[i].IsVisible)
				{
					++res;
				}
			}
			return res;
		}

		public void ResetTreeVisibility()
		{
			if (ChildrenCount == 0)
			{
				IsVisible = false;
				return;
			}

			for (var i = 0; i < ChildrenCount; ++i)
			{
				Children[i].ResetTreeVisibility();
				IsVisible = true;
			}
		}

		/// <summary>
		/// Filtering only hides nodes and never shows them, so visibility has to be restored before
		/// a new search. The name is upper-cased but searchText is used as given with an ordinal
		/// Contains, so letters match only if searchText is upper-case.
		/// </summary>
		public void FilterTree(string searchText)
		{
			if (ChildrenCount == 0)
			{
				if (!DisplayName.ToUpper().Contains(searchText))
				{
					IsVisible = false;
				}
			}
			else
			{
				for (var i = 0; i < ChildrenCount; ++i)
				{
					Children[i].FilterTree(searchText);

					// A branch is hidden when its own name doesn't match and none of its children
					// is visible. This is checked after each child is filtered.
					if (!DisplayName.ToUpper().Contains(searchText) && VisibleChildCount() == 0)
					{
						IsVisible = false;
					}
				}
			}
		}

		public int CompareTo(object obj)
		{
			var panel = obj as TreeNodeItemBase;
			if (panel != null)
			{
				// Nodes sort by ascending sort order, and equal orders fall back to a logical
				// comparison of names. For example, orders 2 and 5 give -3. Any object that isn't
				// a node compares equal.
				return _sortOrder == panel._sortOrder ? StringLogicalComparer.Compare(DisplayName, panel.DisplayName) : _sortOrder - panel._sortOrder;
			}
			return 0;
		}

		/// <summary>
		/// Collapses every other child and all of its descendants, then repeats one level up,
		/// passing itself so that each ancestor on the path stays expanded.
		/// </summary>
		private void CollapseSiblings(TreeNodeItemBase selectedChild)
		{
			for (var i = 0; i < Children.Count; ++i)
			{
				if (Children[i] != selectedChild)
				{
					Children[i].IsExpanded = false;
					Children[i].CollapseChildren();
				}
			}
			Parent?.CollapseSiblings(this);
		}

		private void CollapseChildren()
		{
			for (var i = 0; i < ChildrenCount; ++i)
			{
				Children[i].IsExpanded = false;
				Children[i].CollapseChildren();
			}
		}

		private bool CanDeleteTemplateCommand(object param)
		{
			// Delete is enabled only for nodes under the templates category, and only when the
			// library parent's delete command accepts this TemplateId.
			var res = Parent.DisplayName == DynamicStringResources.MacroDesignerTemplatesCategory;
			if (res)
			{
				res = this.ViewModel.Parent.DeleteTemplate.CanExecute(TemplateId);
			}
			return res;
		}

		private void ExecuteDeleteTemplate(object obj)
		{
			// Deletion happens only after the user answers Yes.
			var res = MessageBox.Show("Please confirm you wish to delete the template '" + DisplayName + "'.", "Delete Confirmation", System.Windows.MessageBoxButton.YesNo);
			if (res == System.Windows.MessageBoxResult.Yes)
			{
				_viewModel.Parent.DeleteTemplate.Execute(TemplateId);
			}
		}

		private bool CanEditTemplateCommand(object arg)
		{
			// Same rule as delete: the node must sit under the templates category, and the
			// parent's edit command must accept this TemplateId.
			var res = Parent.DisplayName == DynamicStringResources.MacroDesignerTemplatesCategory;
			if (res)
			{
				res = this.ViewModel.Parent.OpenTemplateForEdit.CanExecute(TemplateId);
			}
			return res;
		}

		private void ExecuteEditTemlate(object obj)
		{
			_viewModel.Parent.OpenTemplateForEdit.Execute(TemplateId);
		}

		private void NameChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<string> e)
		{
			// Keeps the node's name in sync with its target instance; a null new name is ignored
			// by the setter.
			DisplayName = e.NewValue;
		}
	}
}
