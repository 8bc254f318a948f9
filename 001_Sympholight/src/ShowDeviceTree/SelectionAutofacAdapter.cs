using System.Collections.ObjectModel;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    /// Hands the show tree's selection changes to the show tree selection handler, which turns
    /// them into the selection manager's selection: a single element when exactly one item is
    /// selected, the whole collection otherwise. Changes made before the tree has its selection
    /// manager, show model editor, command manager and layout editor are not handed on.
    /// </summary>
    internal sealed class SelectionAutofacAdapter
    {
        private readonly TreeListBox treeListBox;
        private readonly ShowTreeSelectionHandler selectionHandler;

        public SelectionAutofacAdapter(TreeListBox treeListBox)
        {
            this.treeListBox = treeListBox;
            selectionHandler = new ShowTreeSelectionHandler(treeListBox);
        }

        public void SetSelection(object selection)
        {
            if (treeListBox.SelectionManager == null || treeListBox.ShowModelEditor == null ||
                treeListBox.CommandManager == null || treeListBox.LayoutEditor == null ||
                treeListBox.ShowModelEditor.CurrentLayout == null)
                return;

            if (selection is ShowElement element)
                selectionHandler.SelectionChanged(element);
            else if (selection is Collection<ShowElement> elements)
                selectionHandler.SelectionChanged(elements);
        }
    }
}
