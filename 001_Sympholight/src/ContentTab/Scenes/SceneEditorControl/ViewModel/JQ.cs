using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.OldRenderEngine.Rendering.Faders;
using Sympholight.Commands;
using Sympholight.Commands.Scenes;
using SympholightCore.Arrangement;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
	/// <summary>
	/// Abstraction for all categories and layout groups of a <see cref="Layout"/> that is exposed to the XAML interface.
	/// </summary>
	internal sealed class CategoryVM : LayoutTreeItemVM
	{
		#region private fields

		private readonly string mName;

		#endregion

		public CategoryVM(string name)
		{
			mName = name;
		}

		#region public properties

		/// <summary>
		/// Categories are fixed labels; the setter ignores renames and IsEditable is false.
		/// </summary>
		public override string DisplayName
		{
			get { return mName; }
			set { /* do nothing */ }
		}

		public override bool IsEditable
		{
			get { return false; }
		}

		#endregion
	}

	/// <summary>
	/// Abstraction for a <see cref="LayoutGroup"/> that can interact with the XAML interface.
	/// </summary>
	internal sealed class LayoutGroupVM : LayoutTreeItemVM
	{
		#region private fields

		private readonly LayoutGroup mGroup;
		private readonly bool mUseOneForcedScene;
		private readonly bool mCanHaveMultipleScenes;
		private readonly bool mIsDaliGroup;

		#endregion

		public LayoutGroupVM(LayoutGroup group)
		{
			mGroup = group;
			group.NameChanged += Group_NameChanged;
			// Function class is matched by reference identity against the shared spec instances,
			// not by value.
			mUseOneForcedScene = ReferenceEquals(group.FunctionClass, DaliBallastFuncSpec.Class);
			mCanHaveMultipleScenes = ReferenceEquals(group.FunctionClass, RgbFaderFuncSpec.Class)
			                         || ReferenceEquals(group.FunctionClass, IntensityFaderFuncSpec.Class)
			                         || ReferenceEquals(group.FunctionClass, RgbwFaderFuncSpec.Class);
			mIsDaliGroup = ReferenceEquals(group.FunctionClass, DaliBallastFuncSpec.Class)
			               || ReferenceEquals(group.FunctionClass, DaliOsmInputFuncSpec.Class);
		}
		/// <summary>
		/// Gets the underlying <see cref="LayoutGroup"/>
		/// </summary>
		public LayoutGroup Group
		{
			get { return mGroup; }
		}
		/// <summary>
		/// Gets whether only one scene can be forced.
		/// </summary>
		public bool UseOneForcedScene
		{
			get { return mUseOneForcedScene; }
		}
		/// <summary>
		/// Gets whether multiple scenes can be forced.
		/// </summary>
		public bool CanHaveMultipleScenes
		{
			get { return mCanHaveMultipleScenes; }
		}
		/// <summary>
		/// Gets whether this is a group of DALI ballasts.
		/// </summary>
		public bool IsDaliGroup
		{
			get { return mIsDaliGroup; }
		}

		#region public properties

		/// <summary>
		/// Renames are not applied here; the name shown follows the underlying group through
		/// NameChanged.
		/// </summary>
		public override string DisplayName
		{
			get { return Group.Name; }
			set { /* do nothing */ }
		}

		public override bool IsEditable
		{
			get { return true; }
		}

		#endregion

		#region private methods

		private void Group_NameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
		{
			RaisePropertyChanged("DisplayName");
			// Sorting is paused around Parent.Sort so the parent raises a single Children change.
			// Without a parent there is nothing to sort.
			if (Parent == null)
			{
				return;
			}
			IncreaseChangeCounter();
			Parent.Sort();
			DecreaseChangeCounter();
		}

		#endregion
	}

	/// <summary>
	/// Abstraction for a <see cref="Layout"/> that can interact with the XAML interface.
	/// </summary>
	internal sealed class LayoutVM : LayoutTreeItemVM
	{
		#region private fields

		private readonly Layout mLayout;

		#endregion

		public LayoutVM(Layout layout)
		{
			mLayout = layout;
			layout.NameChanged += Layout_NameChanged;
		}

		/// <summary>
		/// Gets the underlying <see cref="Layout"/>
		/// </summary>
		public Layout Layout
		{
			get { return mLayout; }
		}

		#region public properties

		public override string DisplayName
		{
			get { return Layout.Name; }
			set { /* do nothing */ }
		}

		public override bool IsEditable
		{
			get { return false; }
		}

		#endregion

		#region private methods

		private void Layout_NameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
		{
			RaisePropertyChanged("DisplayName");
		}

		#endregion
	}

	/// <summary>
	/// Abstraction for a <see cref="SympholightCore.Arrangement.Scene"/> that can interact with the XAML interface.
	/// </summary>
	internal sealed class SceneVM : LayoutTreeItemVM
	{
		#region private fields

		private readonly ICommandManager mCommandManager;
		private readonly Scene mScene;

		#endregion

		public SceneVM(Scene scene, ICommandManager commandManager)
		{
			mCommandManager = commandManager;
			mScene = scene;
			Scene.NameChanged += Scene_NameChanged;
		}

		/// <summary>
		/// Gets the underlying <see cref="Scene"/>
		/// </summary>
		public Scene Scene
		{
			get { return mScene; }
		}

		#region public properties

		public override string DisplayName
		{
			get { return Scene.Name; }
			set
			{
				// Renames go through the command manager so they can be undone. An unchanged name
				// records nothing.
				if (Scene.Name != value)
				{
					mCommandManager.RecordCommand(new RenameSceneCommand(Scene, value));
					RaisePropertyChanged("DisplayName");
				}
			}
		}

		public override bool IsEditable
		{
			get { return true; }
		}

		#endregion

		/// <summary>
		/// Detaches from the scene so the scene no longer keeps this view model alive. Parent.Sort
		/// in the handler needs a parent, so detach before removing the item from the tree.
		/// </summary>
		public void Dispose()
		{
			Scene.NameChanged -= Scene_NameChanged;
		}

		#region private methods

		private void Scene_NameChanged(object sender, System.EventArgs e)
		{
			RaisePropertyChanged("DisplayName");
			Parent.Sort();
		}

		#endregion
	}

	/// <summary>
	/// Base node of the layout tree. Children are exposed read-only; only the methods below change
	/// them and raise "Children".
	/// </summary>
	internal abstract class LayoutTreeItemVM : INotifyPropertyChanged
	{
		private readonly List<LayoutTreeItemVM> mChildren;
		private bool mEditMe;
		private bool mIsExpanded;
		private bool mPauseSorting;
		private string mEditString;
		private LayoutTreeItemVM mParent;
		private int mLevel;
		private readonly ReadOnlyCollection<LayoutTreeItemVM> mChildrenView;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Abstract base class for all categories and layout groups of a <see cref="Layout"/>.
		/// </summary>
		protected LayoutTreeItemVM()
		{
			mChildren = new List<LayoutTreeItemVM>();
			mChildrenView = new ReadOnlyCollection<LayoutTreeItemVM>(mChildren);
		}

		public abstract string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets a bool value whether the element is in expanded mode.
		/// </summary>
		public bool IsExpanded
		{
			get { return mIsExpanded; }
			set
			{
				if (mIsExpanded != value)
				{
					mIsExpanded = value;
					RaisePropertyChanged("IsExpanded");
				}
			}
		}

		public bool EditMe
		{
			get { return mEditMe; }
			set
			{
				if (value != mEditMe)
				{
					mEditMe = value;
					StoreEditString();
					RaisePropertyChanged("EditMe");
				}
			}
		}
		/// <summary>
		/// Gets the parent of this item.
		/// </summary>
		public LayoutTreeItemVM Parent
		{
			get { return mParent; }
			private set { mParent = value; }
		}

		public int Level
		{
			get { return mLevel; }
			private set { mLevel = value; }
		}

		public ReadOnlyCollection<LayoutTreeItemVM> Children
		{
			get { return mChildrenView; }
		}

		public abstract bool IsEditable { get; }

		/// <summary>
		/// Despite the name this is a flag, not a counter. Nested calls do not stack, and the first
		/// Decrease resumes notifications.
		/// </summary>
		public void IncreaseChangeCounter()
		{
			mPauseSorting = true;
		}

		public void DecreaseChangeCounter()
		{
			if (mPauseSorting)
			{
				mPauseSorting = false;
				RaisePropertyChanged("Children");
			}
		}

		public void AddChildren(int index, params LayoutTreeItemVM[] items)
		{
			if (items == null || items.Length == 0)
			{
				return;
			}

			foreach (LayoutTreeItemVM f in items)
			{
				f.Parent = this;
				f.Level = Level + 1;
			}
			// Parent and Level are set before insertion. Level is one deeper than this node at
			// insert time and is not updated if this node moves later.
			mChildren.InsertRange(index, items);
			if (!mPauseSorting)
			{
				RaisePropertyChanged("Children");
			}
		}

		public void RemoveChild(LayoutTreeItemVM item)
		{
			int index = mChildren.IndexOf(item);
			if (index >= 0)
			{
				item.Parent = null;
				mChildren.RemoveAt(index);
				if (!mPauseSorting)
				{
					RaisePropertyChanged("Children");
				}
			}
		}

		public void RemoveAllChildren()
		{
			foreach (LayoutTreeItemVM c in mChildren)
			{
				c.Parent = null;
			}
			mChildren.Clear();
			if (!mPauseSorting)
			{
				RaisePropertyChanged("Children");
			}
		}

		public int IndexOfChildren(Func<LayoutTreeItemVM, bool> predicate)
		{
			int idx = 0;
			foreach (LayoutTreeItemVM c in mChildren)
			{
				if (predicate(c))
				{
					return idx;
				}
				idx += 1;
			}
			return -1;
		}

		public void Sort()
		{
			IncreaseChangeCounter();
			mChildren.Sort((a, b) => StringLogicalComparer.Compare(a.DisplayName, b.DisplayName));
			DecreaseChangeCounter();
		}

		/// <summary>
		/// Insert happens before the remove. When moving up, the original item has shifted one
		/// place right, e.g. moving 4 to 1 removes index 5. Raises no change notification.
		/// </summary>
		public void Move(int fromIdx, int toIdx)
		{
			// Only the upper bound of fromIdx is checked; toIdx may equal Count, which places the
			// item at the end.
			if (fromIdx >= mChildren.Count)
			{
				throw new ArgumentOutOfRangeException("fromIdx");
			}
			LayoutTreeItemVM item = mChildren[fromIdx];
			mChildren.Insert(toIdx, item);
			if (fromIdx > toIdx)
			{
				fromIdx += 1;
			}
			mChildren.RemoveAt(fromIdx);
		}

		/// <summary>
		/// Commits the text captured when editing began, then leaves edit mode. Read-only items
		/// ignore the assignment.
		/// </summary>
		public void SetDirty()
		{
			DisplayName = mEditString;
			EditMe = false;
		}

		protected void RaisePropertyChanged(string p)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(p));
			}
		}

		#region private methods

		private void StoreEditString()
		{
			// Captures DisplayName when editing starts and clears it when editing ends, so
			// SetDirty must run before EditMe becomes false.
			mEditString = EditMe ? DisplayName : "";
		}

		#endregion
	}
}
