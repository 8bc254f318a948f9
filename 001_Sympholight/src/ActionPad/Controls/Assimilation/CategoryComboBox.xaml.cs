/*
 * Node of a check-box tree with a name, a tri-state check value, child nodes and a parent link.
 * Checking or unchecking a node pushes the same value down through every descendant via the
 * IsChecked setter. A change event is raised at each node whose value differs. Setting null
 * changes only the node itself. Parent links are not set on construction; Initialize fills them in
 * for two levels below the node it is called on.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torverex.Content.Model;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.ActionPad.Controls.Assimilation
{
    /// <summary>
    /// 同化設定ツリーの項目を表すクラス
    /// </summary>
    public class AssimilationViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">表示名</param>
        /// <param name="isChecked">チェック状態</param>
        public AssimilationViewModel(string name, bool? isChecked)
        {
            Name = name;
            // Assigned to the field directly, so the initial value neither raises a change event
            // nor cascades to children.
            _isChecked = isChecked;
            Children = new List<AssimilationViewModel>();
        }
        #endregion


        #region Properties

        /// <summary>
        /// 表示名
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private bool? _isChecked;
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                SetIsChecked(_isChecked, value);
            }
        }
        /// <summary>
        /// Returns early when the value is unchanged, which also ends the recursion at children
        /// that already hold the value. Example: setting true on a group whose leaves are false and
        /// true raises events for the group and the first leaf only.
        /// </summary>
        private void SetIsChecked(bool? oldValue, bool? newValue)
        {
            if (oldValue != newValue)
            {
                _isChecked = newValue;
                OnPropertyChanged("IsChecked");
                // For a bool?, Equals(null) is true only when there is no value, so this branch
                // runs for true and for false.
                if (!newValue.Equals(null))
                {
                    foreach (var child in Children)
                    {
                        child.IsChecked = newValue;
                    }
                }
            }
        }

        /// <summary>
        /// 親要素
        /// </summary>
        private AssimilationViewModel _parent;
        public AssimilationViewModel Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// 子要素のリスト
        /// </summary>
        private List<AssimilationViewModel> _children;
        public List<AssimilationViewModel> Children
        {
            get { return _children; }
            set
            {
                if (_children != value)
                {
                    _children = value;
                    OnPropertyChanged("Children");
                }
            }
        }

        /// <summary>
        /// Sets Parent on direct children and on their children; nodes three or more levels down
        /// keep a null Parent.
        /// </summary>
        public void Initialize()
        {
            foreach (var child in Children)
            {
                child.Children.ForEach(c => c.Parent = child);
            }
            Children.ForEach(c => c.Parent = this);
        }

        #endregion

    }
}
