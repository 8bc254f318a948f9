/*
 * Code-behind for the RDM topology tree grid. Its commands take the DataGrid as their parameter
 * and act on the selected rows: enabling or disabling RDM, deleting lost fixtures, and expanding
 * or collapsing child nodes. The expand and collapse commands then ask the shared
 * RdmTreeGridViewModel to refresh its collection view. Column sorting is redirected while the view
 * is loaded. The grid's Sorting event is mapped to an RdmTreeColumn, which becomes the view
 * model's PrimarySortColumn, and the collection view is then sorted on TopologyPath. IsDeveloper
 * toggles developer-only columns, and IsFilterActive is written by the devices view's filter
 * buttons.
 */
namespace Sympholight.Rdm.View
{
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using Torverex.Devices.Rdm.Model.RunTimeModel;

    using Sympholight.Common.Commands;
    using Sympholight.Rdm.ViewModel;

    /// <summary>
    /// Interaction logic for RdmTreeGridView.xaml
    /// </summary>
    public partial class RdmTreeGridView : INotifyPropertyChanged
    {
        private RdmTreeGridViewModel _rdmTreeGridViewModel;
        private ICommand _enableRdmCommand;
        private ICommand _disableRdmCommand;
        private ICommand _deleteLostDeviceCommand;
        private ICommand _expandAllChildsCommand;
        private ICommand _collapseAllChildsCommand;
        /// <summary>
        /// Holds the last column applied by OnSortColumnChanged. A newly chosen column is compared
        /// against it, so the sort descriptions are rebuilt only when the column actually changes.
        /// </summary>
        private RdmTreeColumn _sortedColumn;
        private bool _isDeveloper;

        /// <summary>
        /// This is a plain public field, so assigning it raises no change notification. The devices
        /// view's Show all and Show only RDM handlers write it.
        /// </summary>
        public bool IsFilterActive;

        public RdmTreeGridView()
        {
            this.InitializeComponent();
        }

        public RdmTreeGridViewModel RdmTreeGridViewModel
        {
            get
            {
                return this._rdmTreeGridViewModel;
            }
            set
            {
                this._rdmTreeGridViewModel = value;
                // Raising PropertyChanged lets bindings on this view's RdmTreeGridViewModel
                // property follow a new view model instance.
                this.OnPropertyChanged(nameof(RdmTreeGridViewModel));
            }
        }

        public ICommand EnableRdmCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always receive
                // the same instance. The parameter is cast with "as", so anything other than a
                // DataGrid becomes null and EnableOrDisableRdm does nothing.
                return this._enableRdmCommand ?? (this._enableRdmCommand = new RelayCommand(
                                                      a => this.EnableOrDisableRdm(a as DataGrid, true)));
            }
        }

        public ICommand DisableRdmCommand
        {
            get
            {
                // Same lazy pattern as EnableRdmCommand, with enable passed as false.
                return this._disableRdmCommand ?? (this._disableRdmCommand = new RelayCommand(
                                                       a => this.EnableOrDisableRdm(a as DataGrid, false)));
            }
        }

        public ICommand DeleteLostDeviceCommand
        {
            get
            {
                // DeleteLostDevice is static because it needs nothing beyond the grid passed as
                // the command parameter.
                return this._deleteLostDeviceCommand
                       ?? (this._deleteLostDeviceCommand = new RelayCommand(a => DeleteLostDevice(a as DataGrid)));
            }
        }

        public ICommand ExpandAllChildsCommand
        {
            get
            {
                // Lazily created. A parameter that is not a DataGrid becomes null and the command
                // does nothing.
                return this._expandAllChildsCommand
                       ?? (this._expandAllChildsCommand = new RelayCommand(a => this.ExpandAllChild(a as DataGrid)));
            }
        }

        public ICommand CollapseAllChildsCommand
        {
            get
            {
                return this._collapseAllChildsCommand
                       ?? (this._collapseAllChildsCommand = new RelayCommand(o => this.CollapseSelectedChildren(o as DataGrid)));
            }
        }

        public bool IsDeveloper
        {
            get
            {
                return this._isDeveloper;
            }
            set
            {
                // Returning on an unchanged value avoids walking all grid columns again.
                if (value == this._isDeveloper)
                {
                    return;
                }
                this._isDeveloper = value;
                RefreshColumns();
            }
        }

        private void RefreshColumns()
        {
            // Columns are recognised by their SortMemberPath string, not by their header. A column
            // whose SortMemberPath is "IsVisibleAsDeveloper" is visible only while IsDeveloper is
            // true. Every other column keeps its current visibility.
            foreach (var column in this.TopologyTreeGrid.Columns)
            {
                if (column.SortMemberPath == "IsVisibleAsDeveloper")
                {
                    column.Visibility = this.IsDeveloper ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region protected

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every selected row is visited; selected items that are not TopologyElementViewModel are
        /// skipped. Rows whose TopologyElementId.TargetModelElement is 0 are not set themselves.
        /// Instead, the children of the element found under their id receive the new state. All
        /// other rows are set directly. OnRefreshViewModels runs on the row in both branches.
        /// </summary>
        private void EnableOrDisableRdm(MultiSelector dataGrid, bool enable)
        {
            if (dataGrid != null)
            {
                foreach (var item in dataGrid.SelectedItems)
                {
                    if (item is TopologyElementViewModel element)
                    {
                        // check for a RCAP
                        if (element.TopologyElementId.TargetModelElement == 0)
                        {
                            // GetElement is called with the row's own id. Each key in Children is
                            // resolved through GetElement in turn, and ids it cannot resolve are
                            // skipped. If the lookup returns null, no child is changed, but
                            // OnRefreshViewModels still runs.
                            var fatherElement = this._rdmTreeGridViewModel.GetElement(element.TopologyElementId);
                            if (fatherElement != null)
                            {
                                // enable RC
                                foreach (var childId in fatherElement.Children.Keys)
                                {
                                    var childElement = this._rdmTreeGridViewModel.GetElement(childId);
                                    if (childElement != null)
                                    {
                                        childElement.IsRdmEnabled = enable;
                                    }
                                }
                            }
                            element.OnRefreshViewModels();
                        }
                        else
                        {
                            element.IsRdmEnabled = enable;
                            // This is the same own-id lookup as in the other branch. The returned
                            // element also receives the new state, and a null result is simply
                            // skipped.
                            var fatherElement = this._rdmTreeGridViewModel.GetElement(element.TopologyElementId);
                            if (fatherElement != null)
                            {
                                fatherElement.IsRdmEnabled = enable;
                            }
                            element.OnRefreshViewModels();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only rows with IsRdmFixture set are passed to DeleteLostDevice. Other selected rows, and
        /// a null grid, are ignored.
        /// </summary>
        private static void DeleteLostDevice(MultiSelector dataGrid)
        {
            if (dataGrid != null)
            {
                foreach (var item in dataGrid.SelectedItems)
                {
                    if (item is TopologyElementViewModel element)
                    {
                        if (element.IsRdmFixture)
                        {
                            element.DeleteLostDevice();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the enable and disable commands, this uses only SelectedItem, so with several
        /// rows selected only that one row is expanded. The collection view is refreshed afterwards
        /// so that rows changed by ExpandCollapseRc show up in the grid.
        /// </summary>
        private void ExpandAllChild(MultiSelector sender)
        {
            if (sender != null)
            {
                if (sender.SelectedItem is TopologyElementViewModel element)
                {
                    element.ExpandCollapseRc(-1, true);
                    this._rdmTreeGridViewModel.InvokeRefreshTopologyCollectionView();
                }
            }
        }

        /// <summary>
        /// Works like ExpandAllChild but passes false to ExpandCollapseRc. The refresh then updates
        /// the grid for the collapsed rows.
        /// </summary>
        private void CollapseSelectedChildren(MultiSelector sender)
        {
            if (sender != null)
            {
                if (sender.SelectedItem is TopologyElementViewModel element)
                {
                    element.ExpandCollapseRc(-1, false);
                    this._rdmTreeGridViewModel.InvokeRefreshTopologyCollectionView();
                }
            }
        }

        /// <summary>
        /// The topology view is refreshed first. The selected row is then scrolled back into view,
        /// because a refresh can reorder rows and move the selection off screen.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this._rdmTreeGridViewModel.InvokeRefreshTopologyCollectionView();
            if (this.TopologyTreeGrid.SelectedItem != null)
            {
                this.TopologyTreeGrid.ScrollIntoView(this.TopologyTreeGrid.SelectedItem);
            }
        }

        /// <summary>
        /// This public method does the same as CollapseSelectedChildren, which is what backs
        /// CollapseAllChildsCommand. It gives code holding the view a direct way to collapse the
        /// selected row's children.
        /// </summary>
        public void CollapseAllChild(MultiSelector sender)
        {
            if (sender != null)
            {
                if (sender.SelectedItem is TopologyElementViewModel element)
                {
                    element.ExpandCollapseRc(-1, false);
                    this._rdmTreeGridViewModel.InvokeRefreshTopologyCollectionView();
                }
            }
        }

        private static void UpdateSortColumn(DataGrid dataGrid, string columnName, System.ComponentModel.ListSortDirection sortDirection)
        {
            var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            dataView.SortDescriptions.Add(new System.ComponentModel.SortDescription(columnName, sortDirection));

            foreach (
                var dataGridColumn in
                dataGrid.Columns.Where(dataGridColumn => dataGridColumn.SortMemberPath == columnName))
            {
                dataGridColumn.SortDirection = sortDirection;
            }
        }

        /// <summary>
        /// The menu's commands (enable/disable RDM, delete lost device, expand/collapse) act on
        /// the selected rows; with no row selected the menu does not open.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (this.TopologyTreeGrid.SelectedItems.Count == 0)
            {
                e.Handled = true;
            }
        }

        private void HandleRdmTreeDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new data context restarts sorting on the topology (Device) column.
            OnSortColumnChanged("Device");
        }

        private void RdmView_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Handlers are attached on Loaded and detached on Unloaded. A WPF element can be
            // loaded and unloaded more than once, and this pairing keeps each handler subscribed
            // at most once at a time.
            TopologyTreeGrid.Sorting += HandleRdmTreeGridSorting;
            TopologyTreeGrid.DataContextChanged += HandleRdmTreeDataContextChanged;
        }

        private void RdmView_OnUnloaded(object sender, RoutedEventArgs e)
        {
            TopologyTreeGrid.DataContextChanged -= HandleRdmTreeDataContextChanged;
            TopologyTreeGrid.Sorting -= HandleRdmTreeGridSorting;
        }

        /// <summary>
        /// The built-in DataGrid sort is suppressed by setting Handled; ordering comes from the
        /// view model's TopologyPath (built from the primary sort column) instead.
        /// </summary>
        private void HandleRdmTreeGridSorting(object sender, DataGridSortingEventArgs e)
        {
            // If another handler has already handled this sort, neither the custom ordering nor
            // the column arrows are changed.
            if (e.Handled)
            {
                return;
            }

            this.OnSortColumnChanged(e.Column.SortMemberPath);
            e.Handled = true;
        }

        /// <summary>
        /// The header arrow always shows Descending for the chosen column and is cleared on every
        /// other column. sortMemberPath stays empty, so the switch always runs; unknown names fall
        /// back to the topology (Device) column.
        /// </summary>
        private void OnSortColumnChanged(string propertyName)
        {
            string sortMemberPath = string.Empty;

            // The header arrows are updated before the column mapping. They are reset even when
            // the resulting RdmTreeColumn matches the one already applied.
            foreach (var column in TopologyTreeGrid.Columns)
            {
                if (column.SortMemberPath == propertyName)
                {
                    column.SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    column.SortDirection = null;
                }
            }

            var column1 = RdmTreeColumn.Topology;

            if (string.IsNullOrEmpty(sortMemberPath))
            {
                // Example: "DmxAddress" maps to RdmTreeColumn.DmxAddress. "Device", or any
                // SortMemberPath not listed here, falls into default and maps to Topology.
                switch (propertyName)
                {
                    case "Label":
                        column1 = RdmTreeColumn.Label;
                        break;
                    case "Manufacturer":
                        column1 = RdmTreeColumn.Manufacturer;
                        break;
                    case "DmxAddress":
                        column1 = RdmTreeColumn.DmxAddress;
                        break;
                    case "SensorCount":
                        column1 = RdmTreeColumn.SensorCount;
                        break;
                    case "Personality":
                        column1 = RdmTreeColumn.Personality;
                        break;
                    default:
                        column1 = RdmTreeColumn.Topology;
                        break;
                }
            }

            // Clicking the already sorted header again leaves the ordering unchanged, so there is
            // no toggling between ascending and descending. PrimarySortColumn is assigned after
            // the sort descriptions are cleared and before the TopologyPath description is added.
            // That order means the new sort runs on paths built for the new column.
            if (_sortedColumn != column1)
            {
                _sortedColumn = column1;
                RdmTreeGridViewModel.TopologyCollectionViewSource.SortDescriptions.Clear();
                this.RdmTreeGridViewModel.PrimarySortColumn = column1;
                RdmTreeGridViewModel.TopologyCollectionViewSource.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(TopologyElementViewModel.TopologyPath), System.ComponentModel.ListSortDirection.Ascending));
            }
        }

        private System.ComponentModel.ListSortDirection MergeSortParams(DataGridSortingEventArgs e)
        {
            if (e.Column.SortDirection != null)
            {
                if (e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    e.Column.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                    return System.ComponentModel.ListSortDirection.Descending;
                }
            }
            e.Column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
            return System.ComponentModel.ListSortDirection.Ascending;
        }

        #endregion
    }
}
