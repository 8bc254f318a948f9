/*
 * Tree node for one ActionPad page, keyed by the page id and linked to the editor node that owns
 * it.
 */
using Sympholight.ActionPad.EditorLibrary.Event;

namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public class PageTreeItemViewModel : ListBoxItemViewModel
    {
        #region PrivateData

        private string mId; // ActionPad-Page-ID
        private GuiEditorTreeItemViewModel mParent;

        #endregion PrivateData

        #region Constructor

        public PageTreeItemViewModel(string name, string id, GuiEditorTreeItemViewModel parent)
            : base(name)
        {
            Id = id;
            Parent = parent;
            IsSelected = true;
        }

        #endregion Constructor

        #region Public Properties
      
        /// <summary>
        /// Set once in the constructor; the page handlers and FindPage all match pages by this
        /// value.
        /// </summary>
        public string Id
        {
            get
            {
                return mId;
            }
            private set
            {
                mId = value;
            }
        }
        /// <summary>
        /// The owning editor node, fixed at construction.
        /// </summary>
        public GuiEditorTreeItemViewModel Parent
        {
            get
            {
                return mParent;
            }
            private set
            {
                mParent = value;
            }
        }
        #endregion Public Properties
    }
}
