using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// List Entry option of a workflow library
    /// </summary>
    public class WorkflowLibraryBlockViewModel : INotifyPropertyChanged
    {
        // Attributes
        private bool? mIsChecked = false;
        private ObservableCollection<WorkflowLibraryBlockViewModel> mChildren = new ObservableCollection<WorkflowLibraryBlockViewModel>();
        private string mDisplayName;
        private bool mIsExpanded;
        private bool mIsSelected;
        private readonly bool mCanDragDrop;
        private readonly WorkflowLibraryBlockViewModel mParent;
        private bool mShowCheckBox;
        private readonly IBlockType mBlockType;
        private readonly string mTargetID;

        /// <summary>
        /// Workfloc library item constructor
        /// </summary>
        /// <param name="displayName">Name to display</param>
        /// <param name="type">Block type</param>
        /// <param name="id">Id of the block</param>
        /// <param name="parent">Parent workflow library item</param>
        /// <param name="showCheckBox">Show check box</param>
        /// <param name="canDragDrop">Can Drag'nDrop - allow drag and drop on non-event blocks</param>
        public WorkflowLibraryBlockViewModel(string displayName, IBlockType type, string id, WorkflowLibraryBlockViewModel parent, bool showCheckBox, bool canDragDrop = true)
        {
            // This copies the initially empty collection into a new one, so Children starts empty
            // and is not the same instance as the field's first value.
            Children = new ObservableCollection<WorkflowLibraryBlockViewModel>(mChildren);
            DisplayName = displayName;
            mBlockType = type;
            mTargetID = id;
            mParent = parent;
            mShowCheckBox = showCheckBox;
            mCanDragDrop = canDragDrop;
        }

        /// <summary>
        /// Is selected
        /// </summary>
        public bool IsSelected
        {
            get => mIsSelected;
            set
            {
                mIsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Whether item can be dragged and dropped (not for event blocks)
        /// </summary>
        public bool CanDragDrop { get => mCanDragDrop; }

        /// <summary>
        /// Gets the parent of this item
        /// </summary>
        public WorkflowLibraryBlockViewModel Parent { get => mParent; }

        /// <summary>
        /// Show check box
        /// </summary>
        public bool ShowCheckBox
        {
            get => mShowCheckBox;
            // No change event is raised, so a bound view does not refresh when this is changed
            // later.
            set
            {
                mShowCheckBox = value;
            }
        }

        /// <summary>
        /// Ge or sets the display name
        /// </summary>
        public string DisplayName
        {
            get => mDisplayName;
            set
            {
                mDisplayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets the block type
        /// </summary>
        public IBlockType BlockType { get => mBlockType; }

        /// <summary>
        /// Gets or sets the child items if any
        /// </summary>
        public ObservableCollection<WorkflowLibraryBlockViewModel> Children
        {
            get => mChildren;
            set
            {
                mChildren = value;
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Block Target ID
        /// </summary>
        public string TargetID { get => mTargetID; }

        /// <summary>
        /// Gets or sets whether the item is checked
        /// </summary>
        public bool? IsChecked
        {
            get => mIsChecked;
            set
            {
                // Both directions are updated when the value is set from outside, for example by
                // the check box.
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// Gets or sets whether the item is expanded
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return mIsExpanded;
            }
            set
            {
                // The change event is raised only on a real change, but the walk up still runs
                // each time the node is set expanded.
                if (value != mIsExpanded)
                {
                    mIsExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (mIsExpanded && Parent != null)
                {
                    Parent.IsExpanded = true;
                }
            }
        }

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Member

        #region Events

        /// <summary>
        /// Change display name event
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Value to change to</param>
        public void ChangeDisplayName(object sender, ValueChangedEventArgs<String> e)
        {
            // Suited for subscription to a name change event; only the new value is used.
            DisplayName = e.NewValue;
        }

        #endregion Events
        
        /// <summary>
        /// Invokes property changed if assigned
        /// </summary>
        /// <param name="info">Info</param>
        protected void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Sets whether / to what state is checked
        /// </summary>
        /// <param name="value">New value</param>
        /// <param name="updateChildren">Update children</param>
        /// <param name="updateParent">Update parent</param>
        void SetIsChecked(Boolean? value, Boolean updateChildren, Boolean updateParent)
        {
            // Stops the recursion between parent and child once the state no longer changes, and
            // avoids raising IsChecked with no change.
            if (value == mIsChecked)
                return;

            mIsChecked = value;

            // Only true or false is passed down; an indeterminate state set on this node leaves
            // the children as they are.
            if (updateChildren && mIsChecked.HasValue)
                for (var i = 0; i < Children.Count; i++)
                {
                    // The parent is not updated from each child, since this node has already taken
                    // its new value and would only be re-derived once per child.
                    Children[i].SetIsChecked(mIsChecked, true, false);
                }

            // The parent's state is re-derived after this node's value is stored, so the parent
            // reads the new value.
            if (updateParent && Parent != null)
                Parent.VerifyCheckState();

            OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// Verifies / sets the check state
        /// </summary>
        void VerifyCheckState()
        {
            // Starts as null so a node with no children resolves to the indeterminate state when
            // asked to verify.
            Boolean? state = null;
            for (var i = 0; i < Children.Count; ++i)
            {
                Boolean? current = Children[i].IsChecked;
                // The first child seeds the state; any later child that differs makes the parent
                // indeterminate, e.g. true, true, false gives null.
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }

            // Children are not updated here, so pushing the derived state down cannot overwrite
            // the children it was computed from; the parent is still told, so the change climbs to
            // the root.
            SetIsChecked(state, false, true);
        }
    }
}
