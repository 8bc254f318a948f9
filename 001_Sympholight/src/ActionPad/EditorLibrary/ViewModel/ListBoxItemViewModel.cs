/*
 * Base view model for nodes in the editor tree. Its name, selection, expansion, edit-mode, cut and
 * bold flags each raise PropertyChanged only when the value actually changes. A change to Name
 * also raises EditableObjectChanged, which subclasses use to push the name elsewhere. The
 * IEditableObject methods implement rename editing: BeginEdit caches the current name, CancelEdit
 * restores it through the Name setter, and EndEdit discards the cache.
 */
using System;
using System.ComponentModel;

namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public class ListBoxItemViewModel : ViewModelBase, IEditableObject
    {
        #region PrivateData

        private string mName;
        private bool mIsSelected;
        private bool mIsExpanded;
        private bool mIsInEditMode;
        private bool mIsCut;
        private bool mIsBold;
        /// <summary>
        /// Snapshot taken by BeginEdit, with only its name filled in. EndEdit clears it, while
        /// CancelEdit leaves it set.
        /// </summary>
        public ListBoxItemViewModel CachedCopy;
        /// <summary>
        /// Backing delegate for EditableObjectChanged, updated atomically by the custom accessors
        /// below.
        /// </summary>
        private EventHandler mEditableObjectChanged; // Notifies + updates all related tab-classes.

        #endregion PrivateData

        #region Constructor

        /// <summary>
        /// Nodes built with a name start selected; the parameterless constructor, used for
        /// CachedCopy, leaves every flag false.
        /// </summary>
        public ListBoxItemViewModel(string name)
            {
                Name = name;
                IsSelected = true;
            }


        public ListBoxItemViewModel() { }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Name of this Treeview-Item. 
        /// </summary>
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged(nameof(Name));
                    // Raised after PropertyChanged with this node as the sender, so handlers
                    // already see the new Name.
                    OnEditableObjectChanged(this);
                }
            }
        }
        /// <summary>
        /// True when Treeview-Item is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return mIsSelected;
            }
            set
            {
                if (mIsSelected != value)
                {
                    mIsSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        /// <summary>
        /// True when Treeview-Item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return mIsExpanded;
            }
            set
            {
                if (mIsExpanded != value)
                {
                    mIsExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }
        /// <summary>
        /// True when Treeview-Item is in edit-mode.
        /// </summary>
        public bool IsInEditMode
        {
            get
            {
                return mIsInEditMode;
            }
            set
            {
                if (mIsInEditMode != value)
                {
                    mIsInEditMode = value;
                    OnPropertyChanged(nameof(IsInEditMode));
                }
            }
        }

        public bool IsCut
        {
            get
            {
                return mIsCut;
            }
            set
            {
                if (mIsCut != value)
                {
                    mIsCut = value;
                    OnPropertyChanged(nameof(IsCut));
                }
            }
        }

        public bool IsBold
        {
            get
            {
                return mIsBold;
            }
            set
            {
                if (mIsBold != value)
                {
                    mIsBold = value;
                    OnPropertyChanged(nameof(IsBold));
                }
            }
        }

        #endregion Public Properties

        #region Events

        /// <summary>
        /// Each accessor combines or removes the handler in a compare-and-swap loop. If another
        /// thread replaced the delegate between the read and the write, CompareExchange returns the
        /// newer delegate and the loop retries with it, so no concurrent subscription is lost.
        /// </summary>
        public event EventHandler EditableObjectChanged
        {
            add
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.mEditableObjectChanged;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.mEditableObjectChanged, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
            remove
            {
                EventHandler previousHandler;
                EventHandler currentHandler = this.mEditableObjectChanged;
                do
                {
                    previousHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.mEditableObjectChanged, newHandler, previousHandler);
                } while (currentHandler != previousHandler);
            }
        }

        /// <summary>
        /// The delegate is copied before the null check, so the check and the call use the same
        /// delegate; handlers receive obj as the sender and null as the event arguments.
        /// </summary>
        public void OnEditableObjectChanged(object obj)
        {
            EventHandler handler = mEditableObjectChanged;

            if (handler != null)
                handler(obj, null);




        }

        #endregion Events

        #region IEditableObject Members

        /// <summary>
        /// The copy sets mName directly in its initializer, so building it raises no events.
        /// </summary>
        public void BeginEdit()
        {
            // Cache Current data.
            CachedCopy = new ListBoxItemViewModel {mName = Name};


            IsInEditMode = true;
        }

        /// <summary>
        /// The cached name goes through the Name setter, so a restored name raises PropertyChanged
        /// and EditableObjectChanged; without a prior BeginEdit, this only leaves edit mode.
        /// </summary>
        public void CancelEdit()
        {
            // Restore Cached data.
            if (CachedCopy != null)
            {
                Name = CachedCopy.Name;
            }

            IsInEditMode = false;
        }

        /// <summary>
        /// Keeps the current Name and drops only the snapshot.
        /// </summary>
        public void EndEdit()
        {
            // Overwrite Cached data.
            CachedCopy = null;


            IsInEditMode = false;
        }


        #endregion IEditableObject Members

    } // Class
} // Namespace
