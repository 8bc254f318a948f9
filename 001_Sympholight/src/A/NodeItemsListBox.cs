/*
 * A list box whose item containers are always NodeItem controls: plain data items get a new
 * NodeItem, existing NodeItems serve as their own containers, and callers can select several items
 * or fetch an item's container.
 */
using System.Windows.Controls;
using Sympholight.Workflow.NetworkUI;

namespace A
{
    internal sealed class NodeItemsListBox : ListBox
    {
        public NodeItemsListBox()
        {
            this.Focusable = OF.IQ(17410) != 0;
        }

        public bool SelectItems(System.Collections.IEnumerable items)
        {
            return base.SetSelectedItems(items);
        }

        internal NodeItem GetNodeItem(object item)
        {
            // The result is null when no container has been generated for the item.
            return (NodeItem)this.ItemContainerGenerator.ContainerFromItem(item);
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new NodeItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is NodeItem;
        }
    }
}
