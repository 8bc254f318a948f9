/*
 * Code-behind for the RDM devices view. It holds its view model in a property that raises
 * PropertyChanged, and it drives the embedded topology tree grid through two filter buttons. "Show
 * all" clears single-child expansion and the filter flag. "Show only RDM" sets both and collapses
 * the tree around the selected row.
 */
namespace Sympholight.Rdm.View
{
    using System.ComponentModel;
    using System.Windows;

    using Sympholight.Rdm.ViewModel;

    /// <summary>
    /// Interaction logic for RdmDevicesView.xaml
    /// </summary>
    public partial class RdmDevicesView : INotifyPropertyChanged
    {
        private RdmDevicesViewModel _rdmDevicesViewModel;

        public RdmDevicesView()
        {
            this.InitializeComponent();
        }

        public RdmDevicesViewModel RdmDevicesViewModel
        {
            get
            {
                return this._rdmDevicesViewModel;
            }
            set
            {
                this._rdmDevicesViewModel = value;
                // Raising PropertyChanged lets XAML bindings that read this view's
                // RdmDevicesViewModel property follow a view model that has been swapped in. The
                // event is raised on every assignment, even when the same instance is set again.
                this.OnPropertyChanged(nameof(RdmDevicesViewModel));
            }
        }

        private void ShowAll_OnClick(object sender, RoutedEventArgs args)
        {
            // This handler only resets the two flags. Nodes collapsed earlier by the RDM filter
            // are not expanded again here.
            this.TopologyTreeDataGridView.RdmTreeGridViewModel.ExpandOnlySingleChildList = false;
            this.TopologyTreeDataGridView.IsFilterActive = false;
        }

        private void ShowOnlyRdm_OnClick(object sender, RoutedEventArgs args)
        {
            this.TopologyTreeDataGridView.RdmTreeGridViewModel.ExpandOnlySingleChildList = true;
            // filter list and collapse all nodes first
            this.TopologyTreeDataGridView.RdmTreeGridViewModel.CollapseAll();
            // The selection is passed with "as", so no selection, or a selected value that is not
            // a TopologyElementViewModel, arrives as null. The order matters: the whole tree is
            // collapsed before this call, and the filter flag is set only after it.
            this.TopologyTreeDataGridView.RdmTreeGridViewModel.CollapseAllDeviceNodesExpect(
                this.TopologyTreeDataGridView.TopologyTreeGrid.SelectedValue as TopologyElementViewModel);
            this.TopologyTreeDataGridView.IsFilterActive = true;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region protected

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
