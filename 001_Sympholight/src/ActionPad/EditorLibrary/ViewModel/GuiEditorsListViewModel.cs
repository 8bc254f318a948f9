/*
 * Holds the editor tree nodes shown for open ActionPad documents. Add creates a node for a
 * document window and places it in the list. Remove detaches a node, disposes it and closes its
 * window. FindPage searches the pages of every node by id. DoDragDrop turns dragged page ids into
 * page nodes and hands the move to the undo/redo manager instead of editing Pages itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;

using Sympholight.Commands.ActionPad;


namespace Sympholight.ActionPad.EditorLibrary.ViewModel
{
    public class GuiEditorsListViewModel : INotifyPropertyChanged
    {
        #region Private member variables
        private ObservableCollection<GuiEditorTreeItemViewModel> mItems;
        #endregion

        #region Constructor
        public GuiEditorsListViewModel()
        {
            Items = new ObservableCollection<GuiEditorTreeItemViewModel>();
        }
        #endregion

        #region Public Properties

        public ObservableCollection<GuiEditorTreeItemViewModel> Items
        {
            get
            {
                return mItems;
            }
            set
            {
                // Reference comparison, so assigning the same collection raises no
                // PropertyChanged.
                if (value != mItems)
                {
                    mItems = value;
                    OnPropertyChanged("Items");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies observers that a property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public GuiEditorTreeItemViewModel Add(string name, ActiproSoftware.Windows.Controls.Docking.DocumentWindow docWindow, bool isSelected, int index)
        {
            // An empty name or a missing window returns null and adds nothing.
            if (string.IsNullOrEmpty(name) || docWindow == null)
                return null;

            var item = new GuiEditorTreeItemViewModel(name, docWindow) { IsSelected = isSelected, IsExpanded = true };

            // An index outside 0..Count-1 appends, so -1 and Count both add at the end.
            if (index >= 0 && index < Items.Count)
            {
                Items.Insert(index, item);
            }
            else
            {
                Items.Add(item);
            }

            return item;
        }

        /// <summary>
        /// The window is read before removal. The node is disposed to drop its event subscriptions,
        /// and then its window is closed. An item that is not in Items returns false and is neither
        /// disposed nor closed.
        /// </summary>
        public bool Remove(GuiEditorTreeItemViewModel item)
        {
            var docWindow = item.DocWindow;

            if (Items.Remove(item))
            {
                item.Dispose();
                docWindow.Close();
                return true;
            }
            return false;
        }

        public void DoDragDrop(string[] sourceIds, GuiEditorTreeItemViewModel targetGuiEditorTreeItemViewModel, GuiEditorUndoRedoManager guiEditorUndoRedoManager)
        {

            // Ids that match no page are dropped, and the remaining pages keep the order of
            // sourceIds.
            var sourcePageTreeItems = sourceIds.Select(FindPage).Where(pageTreeItem => null != pageTreeItem).ToList();

            // The move is recorded against the target editor's spec ID.
            guiEditorUndoRedoManager.RecordMoveTabPagesCommand(sourcePageTreeItems, targetGuiEditorTreeItemViewModel.Control.Spec.ID);
        }

        /// <summary>
        /// Returns the first page with the given id, searching nodes in Items order, or null when
        /// no page matches.
        /// </summary>
        public PageTreeItemViewModel FindPage(string id)
        {
            foreach (var item in Items)
            {
                foreach (var page in item.Pages)
                {
                    if (id == page.Id)
                    {
                        return page;
                    }
                }
            }
            return null;
        }
    }
}
