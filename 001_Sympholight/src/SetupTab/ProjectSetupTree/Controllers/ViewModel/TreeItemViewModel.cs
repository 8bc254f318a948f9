using System.ComponentModel;
using System.Timers;
using System.Collections.ObjectModel;
using Sympholight.Common;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// Base node of the setup tree. It holds expansion, selection, editing and highlight state, and
    /// lazily loads its children.
    /// </summary>
    public class TreeItemViewModel : NotifyChangeBase
    {
        #region Fields

        public TreeItemViewModel(TreeItemViewModel parent, IDispatcherWrapper dispatcherWrapper = null)
            :base(dispatcherWrapper)
        {
            // Interval is in milliseconds, so a highlight clears itself 20 seconds after the last
            // HighlightController call.
            _highlightTimer = new Timer(20000);
            _isExpanded = false;
            _isEditable = true;
            _isEnabled = true;
            _isVisible = true;

            Parent = parent;
            _children = new ObservableCollection<TreeItemViewModel>();
        }

        /// <summary>
        /// Do not use this! Used as the initializer for _dummyChild.
        /// </summary>
        private TreeItemViewModel() : base(null)
        {
            _highlightTimer = new Timer(20000);
            _isExpanded = false;
            _isEditable = true;
            _isEnabled = true;
            _isVisible = true;
        }

        /// <summary>
        /// One placeholder instance is shared by all nodes, so HasDummyChild compares by reference.
        /// </summary>
        private static readonly TreeItemViewModel _dummyChild = new TreeItemViewModel();
        private readonly Timer _highlightTimer;
        private bool _isExpanded;

        private bool _isSelected;

        private bool _isEditable;

        private bool _isEditing;

        private bool _isEnabled;

        private bool _isVisible;

        private string _remarks;

        private bool _isHighLighted;

        private string _displayName;

        private readonly ObservableCollection<TreeItemViewModel> _children;

        private TreeItemViewModel _parent;


        #endregion


        #region Properties

        /// <summary>
        /// <c>True</c> if the item is highlighted. Used in the UI
        /// to emphasize it's selection.
        /// </summary>
        public bool IsHighLighted
        {
            get { return _isHighLighted; }
            set { this.SetProperty(ref _isHighLighted, value); }
        }

        /// <summary>
        /// Gets the children of a tree item.
        /// <remarks>
        /// The get-method just returns a collection of already loaded nodes.
        /// Use LoadChildren to load the contents of the collection.
        /// </remarks>
        /// </summary>
        public ObservableCollection<TreeItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Is <c>true</c> when the item contains a dummy child node.
        /// This is used to lazy-load the real children.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has dummy child; otherwise, <c>false</c>.
        /// </value>
        public bool HasDummyChild
        {
            // Only a node whose sole child is the placeholder counts; once real children are
            // added, expanding no longer loads.
            get { return Children.Count == 1 && Children[0] == _dummyChild; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // Change notification fires only on a real change, but the parent walk and lazy
                // load below run on every set to true.
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && Parent != null)
                {
                    // Recursion up the chain makes every ancestor expand, so the item becomes
                    // visible.
                    Parent.IsExpanded = true;
                }

                if (_isExpanded && HasDummyChild)
                {
                    // The placeholder is removed before LoadChildren, so derived loaders start
                    // from an empty collection.
                    Children.Remove(_dummyChild);
                    LoadChildren();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The hook runs only on an actual change, after the property notification.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");

                    OnIsSelectedChanged(value);
                }
            }
        }

        /// <summary>
        /// When <see cref="IsSelected"/> changes, this is called so
        /// that derived classes can do additional things that require a change.
        /// </summary>
        protected virtual void OnIsSelectedChanged(bool isSelected)
        {
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable, meaning
        /// the name of this element can be edited by the user.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get { return _isEditable; }
            set { this.SetProperty(ref _isEditable, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance was edited by a user, thus
        /// whether the remarks field of the UI should be focused now.
        /// </summary>
        /// <value><c>true</c> if this instance is currently edited; otherwise, <c>false</c>.</value>
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (value != _isEditing)
                {
                    // The override receives the old value and is responsible for storing the new
                    // one; an override that skips the base call leaves IsEditing unchanged.
                    OnIsEditingChanged(_isEditing,value);
                }
            }
        }

        protected virtual void OnIsEditingChanged(bool oldValue, bool newValue)
        {
            _isEditing = newValue;
            OnPropertyChanged("IsEditing");
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// This is used by the UI elements, it calls IsEnabled of the WPF control.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { this.SetProperty(ref _isEnabled, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { this.SetProperty(ref _isVisible, value); }
        }

        /// <summary>
        /// Gets or sets the remarks.
        /// </summary>
        /// <value>The remarks.</value>
        public string Remarks
        {
            get { return _remarks; }
            set { this.SetProperty(ref _remarks, value); }
        }

        /// <summary>
        /// Gets the parent node of this item.
        /// </summary>
        public TreeItemViewModel Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
            }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    // The override receives the old name and must call the base method to store
                    // the new name and notify.
                    OnNameChange(_displayName, value);
                }
            }
        }

        /// <summary>
        /// Called when the value of DisplayName changes. Derived classes can override this if they want
        /// to do additional processing.
        /// </summary>
        protected virtual void OnNameChange(string oldValue, string newValue)
        {
            _displayName = newValue;
            OnPropertyChanged("DisplayName");
        }

        #endregion

        #region Public

        #region Methods

        /// <summary>
        /// Each call restarts the 20-second window, so repeated highlights extend it rather than
        /// stacking.
        /// </summary>
        public void HighlightController()
        {
            IsHighLighted = true;
            // Unsubscribing first keeps exactly one handler attached however often this is called.
            _highlightTimer.Elapsed -= HighlightTimer_Elapsed;
            _highlightTimer.Elapsed += HighlightTimer_Elapsed;
            // Stopping before Start resets the countdown of an already running timer.
            _highlightTimer.Stop();
            _highlightTimer.Start();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #endregion

        #endregion

        #region Protected

        #region Methods

        /// <summary>
        /// Loads the children of this node.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        #endregion

        #endregion

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer, so IsHighLighted changes off the
        /// UI thread.
        /// </summary>
        private void HighlightTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _highlightTimer.Stop();
            IsHighLighted = false;
        }
    }
}
