/*
 * Base class for the nodes of a tree view model. Each node keeps a private child list, exposed
 * read-only through Children; a Parent link that AddChildren sets and ClearChildren clears; and
 * its owning SympholightInstanceControlViewModel. Subclasses supply Name and IsEditable. Turning
 * EditMe on saves the current Name so that CancelEditMe can restore it, and FindElements walks a
 * subtree depth-first and gathers the matching nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sympholight.Common;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    public abstract class TreeElement : NotifyChangeBase
    {
        private readonly List<TreeElement> mChildren;
        private readonly SympholightInstanceControlViewModel mParentViewModel;
        private TreeElement mParent;
        private bool mEditMe;
        private bool mIsExpanded;
        private string mUndoName;
        /// <summary>
        /// Wraps mChildren, so it shows every later change to the list without being rebuilt.
        /// </summary>
        private readonly ReadOnlyCollection<TreeElement> mPublicChildren;

        protected TreeElement(SympholightInstanceControlViewModel parentViewModel) : base(null)
        {
            mChildren = new List<TreeElement>();
            this.mPublicChildren = new ReadOnlyCollection<TreeElement>(mChildren);

            this.mParentViewModel = parentViewModel;
        }

        public abstract string Name { get; set; }

        public SympholightInstanceControlViewModel ParentViewModel
        {
            get { return mParentViewModel; }
        }

        public bool CanConfigure
        {
            get { return Name.Contains("#"); }
        }

        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set
            {
                if (mIsExpanded != value)
                {
                    mIsExpanded = value;
                    OnPropertyChanged("IsExpanded");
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
                    _OnEditMeChanged();
                    OnPropertyChanged("EditMe");
                }
            }
        }

        public abstract bool IsEditable { get; }

        public TreeElement Parent
        {
            get { return mParent; }
            private set { mParent = value; }
        }

        public ReadOnlyCollection<TreeElement> Children
        {
            get { return mPublicChildren; }
        }

        public virtual void Cleanup()
        {
        }

        public void AddChildren(params TreeElement[] children)
        {
            // A null or empty array returns before any Children notification; the enumerable
            // overload raises one even for an empty sequence.
            if (children == null || children.Length == 0)
                return;

            AddChildren((IEnumerable<TreeElement>)children);
        }

        public void AddChildren(IEnumerable<TreeElement> children)
        {
            foreach (var elem in children)
            {
                // An element that already sits under another parent is not removed from that
                // parent's list; only its Parent link is overwritten.
                elem.Parent = this;
                mChildren.Add(elem);
            }
            OnPropertyChanged("Children");
        }

        public void ClearChildren()
        {
            // Depth-first: grandchildren are cleared before each child's Cleanup runs and its
            // Parent is reset, and the list itself is emptied only after the loop.
            for (int i = 0; i < mChildren.Count; ++i)
            {
                var elem = mChildren[i];
                if (elem.Children.Count > 0)
                {
                    elem.ClearChildren();
                }
                elem.Cleanup();
                elem.Parent = null;
            }
            mChildren.Clear();
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Inserts the element at newIndex, then removes the original, whose index moved up by one
        /// if the insert landed before it. For [A,B,C,D], MoveChild(3,1) gives [A,D,B,C,D] and
        /// removes index 4, leaving [A,D,B,C]; MoveChild(0,2) gives [A,B,A,C,D] and removes index
        /// 0, leaving [B,A,C,D].
        /// </summary>
        public void MoveChild(int oldIndex, int newIndex)
        {
            if (oldIndex >= mChildren.Count)
            {
                throw new ArgumentOutOfRangeException("oldIndex");
            }

            TreeElement selectedItem = mChildren[oldIndex];
            mChildren.Insert(newIndex, selectedItem);
            if (oldIndex > newIndex)
            {
                  ++oldIndex;
            }
            mChildren.RemoveAt(oldIndex);
        }

        private void _OnEditMeChanged()
        {
            // Runs after mEditMe has changed, so entering edit mode saves the current Name and
            // leaving it resets the saved value to an empty string.
            mUndoName = EditMe ? Name : "";
        }

        public void CancelEditMe()
        {
            // Name is restored before EditMe is set to false, because turning EditMe off clears
            // mUndoName.
            Name = mUndoName;
            EditMe = false;
        }

        public static ICollection<TreeElement> FindElements(TreeElement startElement, Predicate<TreeElement> predicate)
        {
            // The HashSet drops duplicates across the recursive results, so the returned
            // collection has no defined order.
            var retval = new HashSet<TreeElement>();

            if (startElement != null)
            {
                if (predicate(startElement))
                    retval.Add(startElement);

                for (int i = 0; i < startElement.Children.Count; ++i)
                {
                    var child = startElement.Children[i];
                    retval.UnionWith(FindElements(child, predicate));
                }
            }
            
            return retval;
        }
    }
}
