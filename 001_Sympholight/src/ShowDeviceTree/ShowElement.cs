/*
 * Keeps an abstract tree of elements that report changes through INotifyPropertyChanged. Each node
 * owns a private child list, exposed through a read-only view. The add, insert and remove methods
 * set each child's Parent and Level and then announce "Children" and "ChildrenCount". While a
 * BeginUpdate/EndUpdate bracket is open, those announcements are held back and EndUpdate sends
 * them once. A "Name" notification re-sorts the element's own children by name, either at once or
 * handed to a DelayedActionCall. Searches walk down through Children and up through Parent.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Torverex.Base.Utils;
using System.Collections.ObjectModel;
using System.Linq;


namespace Sympholight.ShowDeviceTree
{
    public abstract class ShowElement : INotifyPropertyChanged
    {
        private readonly List<ShowElement> mChildren;
        private bool mIsExpanded;
        private bool mEditMe;
        /// <summary>
        /// While true, child-list changes and sorts skip their "Children"/"ChildrenCount"
        /// notifications.
        /// </summary>
        private bool mSortedDataUpdateActive;
        /// <summary>
        /// Holds the Name captured when EditMe turned true, for CancelEditMe to write back. It is
        /// null until the first edit and "" after each edit ends.
        /// </summary>
        private string mLastName;
        private ShowElement mParent;
        private int mLevel;
        private readonly DelayedActionCall mDelayedSort = new DelayedActionCall();
        private readonly ReadOnlyCollection<ShowElement> mChildrenReadOnlyVw;

        #region Konstruktion

        protected ShowElement()
        {
            mChildren = new List<ShowElement>();
            // The view wraps the live list, so Children reflects every later change without being
            // rebuilt.
            mChildrenReadOnlyVw = new ReadOnlyCollection<ShowElement>(mChildren);
        }

        #endregion Konstruktion


        #region Eigenschaften

        public abstract string Name { get; set; }

        public bool IsExpanded
        {
            get { return mIsExpanded; }
            set
            {
                if (mIsExpanded != value)
                {
                    mIsExpanded = value;
                    // Expanding climbs the tree: setting the parent's IsExpanded recurses until it
                    // reaches an ancestor that is already expanded or has no parent. Collapsing
                    // does not propagate.
                    if (mIsExpanded && Parent != null)
                    {
                        Parent.IsExpanded = true;
                    }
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
                    // HandleEditMe runs before the notification, so mLastName already holds the
                    // pre-edit name when listeners react.
                    HandleEditMe();
                    OnPropertyChanged("EditMe");
                }
            }
        }
        public ShowElement Parent
        {
            get { return mParent; }
            private set { mParent = value; }
        }
        public int Level
        {
            get { return mLevel; }
            private set { mLevel = value; }
        }
        public ReadOnlyCollection<ShowElement> Children
        {
            get { return mChildrenReadOnlyVw; }
        }
        public int ChildrenCount
        {
            get { return mChildren.Count; }
        }

        public abstract bool IsEditable { get; }

        #endregion Eigenschaften


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged


        /// <summary>
        /// Recursively cleans up the subtree and empties the list, without nulling the children's
        /// Parent and without raising notifications.
        /// </summary>
        public virtual void Cleanup()
        {
            foreach (ShowElement child in mChildren)
            {
                child.Cleanup();
            }
            mChildren.Clear();
        }

        public void BeginUpdate()
        {
            mSortedDataUpdateActive = true;
        }
        public void EndUpdate()
        {
            mSortedDataUpdateActive = false;
            // Both notifications are sent even if nothing changed inside the bracket. Brackets are
            // not counted, so the first EndUpdate ends the bracket however many BeginUpdate calls
            // came before.
            OnPropertyChanged("Children");
            OnPropertyChanged("ChildrenCount");
        }

        public void AddChildren(params ShowElement[] children)
        {
            // A null or empty argument returns before any notification.
            if (children == null || children.Length == 0) return;
            // The cast selects the IEnumerable overload; passing the array directly would bind
            // back to this params overload and recurse.
            AddChildren((IEnumerable<ShowElement>)children);
        }
        public void AddChildren(IEnumerable<ShowElement> children)
        {
            foreach (ShowElement child in children)
            {
                child.Parent = this;
                // Only the added element gets a new Level; the levels of its own descendants are
                // left as they were.
                child.Level = Level + 1;
                mChildren.Add(child);
            }
            if (!mSortedDataUpdateActive)
            {
                OnPropertyChanged("Children");
                OnPropertyChanged("ChildrenCount");
            }
        }

        public void AddChild(ShowElement child)
        {
            child.Parent = this;
            child.Level = Level + 1;
            mChildren.Add(child);
            if (!mSortedDataUpdateActive)
            {
                OnPropertyChanged("Children");
                OnPropertyChanged("ChildrenCount");
            }
        }

        public void InsertChildren(int index, params ShowElement[] children)
        {
            if (children == null || children.Length == 0) return;
            for (int i = 0; i < children.Length; i++)
            {
                ShowElement child = children[i];
                child.Parent = this;
                child.Level = Level + 1;
            }
            mChildren.InsertRange(index, children);
            if (!mSortedDataUpdateActive)
            {
                OnPropertyChanged("Children");
                OnPropertyChanged("ChildrenCount");
            }
        }

        public void RemoveChild(ShowElement child, bool doCleanUp)
        {
            // IndexOf matches by Equals; an element that is not a child is ignored and no
            // notification is sent.
            int index = mChildren.IndexOf(child);
            if (index >= 0)
            {
                // Without doCleanUp, the removed element keeps its Parent reference and its
                // subtree.
                if (doCleanUp)
                {
                    if (child.Children.Count > 0)
                    {
                        for (int i = 0; i < child.Children.Count; i++)
                        {
                            // Each grandchild's own children are cleared first, which runs Cleanup
                            // on them and nulls their Parent; child.Cleanup then empties the
                            // grandchildren themselves.
                            child.Children[i].ClearChildren();
                        }
                    }
                    child.Cleanup();
                    child.Parent = null;
                }
                mChildren.RemoveAt(index);
                if (!mSortedDataUpdateActive)
                {
                    OnPropertyChanged("Children");
                    OnPropertyChanged("ChildrenCount");
                }
            }
        }

        public void ClearChildren()
        {
            for (int i = 0; i < mChildren.Count; i++)
            {
                ShowElement child = mChildren[i];
                if (child.Children.Count > 0)
                {
                    for (int y = 0; y < child.Children.Count; y++)
                    {
                        child.Children[y].ClearChildren();
                    }
                }
                child.Cleanup();
                child.Parent = null;
            }
            mChildren.Clear();
            if (!mSortedDataUpdateActive)
            {
                OnPropertyChanged("Children");
                OnPropertyChanged("ChildrenCount");
            }
        }

        public int IndexOfChild(Func<ShowElement, bool> predicate)
        {
            for (int i = 0; i < mChildren.Count; i++)
            {
                if (predicate(mChildren[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public void MoveChild(int oldIndex, int newIndex)
        {
            // Only the upper bound of oldIndex is checked here; a negative index or an
            // out-of-range newIndex is left to the List calls to reject.
            if (oldIndex >= mChildren.Count) throw new ArgumentOutOfRangeException("old index is out of range");

            ShowElement child = mChildren[oldIndex];
            // Inserting first shifts the original one place right when it lies after newIndex,
            // hence the increment. For [A,B,C,D], moving 3→1 gives [A,D,B,C,D], then the removal
            // at 4 gives [A,D,B,C]. Moving 0→2 gives [A,B,A,C,D], then the removal at 0 gives
            // [B,A,C,D]. No notification is raised.
            mChildren.Insert(newIndex, child);
            //remove the old object
            if (oldIndex > newIndex) oldIndex++;
            mChildren.RemoveAt(oldIndex);
        }

        public void CancelEditMe()
        {
            // Name is restored before EditMe is cleared, because leaving edit mode resets
            // mLastName to ""; in the other order the name would become "".
            Name = mLastName;
            EditMe = false;
        }

        public void RefreshSort(bool delayedCall = true)
        {
            if (delayedCall)
            {
                // The sort is handed to mDelayedSort with a zero argument instead of running
                // within this call.
                mDelayedSort.Execute(0, () => SortChildren());
            }
            else
            {
                SortChildren();
            }
        }
        void SortChildren()
        {
            try
            {
                mChildren.Sort((a, b) =>
                {
                    // Null names order first; two null names compare as equal.
                    if (a.Name == null)
                    {
                        return b.Name == null ? 0 : (-1);
                    }
                    if (b.Name == null)
                    {
                        return 1;
                    }
                    var result = StringLogicalComparer.Compare(a.Name, b.Name);
                    return result;
                });
            }
            catch (ArgumentException )
            {
                // List.Sort reports a comparison that misbehaves during sorting with
                // ArgumentException. The sort is then handed to mDelayedSort again, and no
                // notification is sent for this attempt.
                mDelayedSort.Execute(0, () => SortChildren());
                return;
            }
            if (!mSortedDataUpdateActive)
            {
                OnPropertyChanged("Children");
                OnPropertyChanged("ChildrenCount");
            }
        }

        public ICollection<ShowElement> FindElements(Predicate<ShowElement> predicate)
        {
            return FindElements(this, predicate);
        }

        public static ICollection<ShowElement> FindElements(ShowElement startElement, Predicate<ShowElement> predicate)
        {
            // A HashSet merges duplicate hits, so the result has no defined order, and a null
            // start yields an empty set. Each recursive call builds its own set, which is then
            // unioned into the caller's.
            HashSet<ShowElement> set = new HashSet<ShowElement>();
            if (startElement != null)
            {
                if (predicate(startElement))
                {
                    set.Add(startElement);
                }
                for (int i = 0; i < startElement.Children.Count; i++)
                {
                    ShowElement child = startElement.Children[i];
                    set.UnionWith(FindElements(child, predicate));
                }
            }
            return set;
        }

        public ShowElement GetRootElement()
        {
            ShowElement root = this;
            // An element with no parent is its own root.
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            return root;
        }


        protected void OnPropertyChanged(string name)
        {
            // Any exception from the sort or from a handler is swallowed, so callers of the
            // property setters never see it.
            try
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    // A name change re-sorts this element's own children, and only when at least
                    // one handler is attached. Inside an update bracket the sort runs at once;
                    // outside one it goes through mDelayedSort.
                    if (name == "Name")
                    {
                        RefreshSort(!mSortedDataUpdateActive);
                    }
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch { }
        }

        void HandleEditMe()
        {

            // Entering edit mode stores the current Name and leaving it stores "", so a later
            // CancelEditMe without a new edit sets Name to "".
            mLastName = EditMe ? Name : "";
        }

    }

}
