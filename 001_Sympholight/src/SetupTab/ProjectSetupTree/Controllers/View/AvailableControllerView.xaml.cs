/*
 * Code-behind for a list view that exposes its list box's current selection. When a drag enters
 * carrying DragData under the AvailableItemData format, it fills that data's SelectedItems with
 * this selection, but only if SelectedItems is still null.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    /// <summary>
    /// Interaktionslogik für AvailableControllerView.xaml
    /// </summary>
    public partial class AvailableControllerView : UserControl
    {
        public AvailableControllerView()
        {
            this.InitializeComponent();
        }

        public IList GetSelectedItems()
        {
            return this._lstAvailableItems.SelectedItems;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            DragData data = e.Data.GetData(DragData.AvailableItemData) as DragData;
            if (data != null && data.SelectedItems == null)
            {
                IList items = this.GetSelectedItems();

                data.SelectedItems = items;
            }

            // The Move effect is set for every drag that enters, including drags that carry no
            // DragData.
            e.Effects = DragDropEffects.Move;
        }
    }
}
