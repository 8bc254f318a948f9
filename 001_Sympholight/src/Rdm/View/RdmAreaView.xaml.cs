/*
 * A WPF user control that hosts the RDM device tree and the status messages, and keeps the tree's
 * row selection in step with a shared SelectionManager. Initialize has to be called before use: it
 * stores the run-time model and the selection manager, subscribes to their events, and wires up
 * the device, tree-grid and status view models. Grid selections become element ids that are pushed
 * to the selection manager at idle priority. A selection that becomes empty clears the grid, and
 * an element added while already selected re-applies the current selection. Dispose removes these
 * handlers and disposes the tree-grid view model.
 */
namespace Sympholight.Rdm.View
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using Torverex.Contracts.Internal.Common;
    using Torverex.Devices.Interfaces.Rdm;
    using Torverex.Devices.Rdm.Model.RunTimeModel;

    /// <summary>
    /// Interaction logic for RdmAreaView.xaml.
    /// </summary>
    public partial class RdmAreaView : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Set by Initialize. Dispose and the event handlers expect it to be non-null.
        /// </summary>
        private SelectionManager _selectionManager;
        private bool _disposed;
        private readonly Sympholight.Rdm.ViewModel.RdmAreaViewModel _viewModel = new Sympholight.Rdm.ViewModel.RdmAreaViewModel();
        private IRdmRunTimeModel _rdmRunTimeModel;

        public RdmAreaView()
        {
            this.InitializeComponent();
            // Links the status messages expander to the main grid splitter and the third column of
            // the bottom grid.
            Sympholight.Common.Utils.ExpanderGridSplitterBehavior.Attach(this.statusMessagesExpander, this.mainGridSplitter, this.bottomGrid.ColumnDefinitions[2]);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing, because the flag is set before any unsubscribing
            // and a second call returns here.
            if (this._disposed)
            {
                return;
            }

            this._disposed = true;

            if (disposing)
            {
                this.rdmDevicesView.TopologyTreeDataGridView.TopologyTreeGrid.SelectionChanged -= this.HandleRdmDeviceGridSelectionChanged;
                this._selectionManager.RdmSelection.CollectionChanged -= this.HandleSelectionManagerSelectionChanged;
                this._rdmRunTimeModel.RdmElementChanged -= this.HandleRdmElementChanged;
                this.rdmDevicesView.TopologyTreeDataGridView.RdmTreeGridViewModel.Dispose();
            }
        }

        public Sympholight.Rdm.ViewModel.RdmAreaViewModel RdmAreaViewModel => this._viewModel;

        internal void Initialize(IRdmRunTimeModel runTimeModel, SelectionManager selectionManager, SympholightRdmManager rdmManager)
        {
            this._rdmRunTimeModel = runTimeModel;
            this._selectionManager = selectionManager;
            // The subscriptions made here are the ones Dispose removes, so any new handler added
            // here needs a matching removal there.
            this._selectionManager.RdmSelection.CollectionChanged += this.HandleSelectionManagerSelectionChanged;
            runTimeModel.RdmElementChanged += this.HandleRdmElementChanged;

            // The devices view model is created first because the tree-grid view model takes it in
            // its constructor. The tree grid is then initialized with the run-time model and
            // handed back to the devices view model, which links the two in both directions.
            this.rdmDevicesView.RdmDevicesViewModel = new Sympholight.Rdm.ViewModel.RdmDevicesViewModel();
            this.rdmDevicesView.TopologyTreeDataGridView.RdmTreeGridViewModel = new Sympholight.Rdm.ViewModel.RdmTreeGridViewModel(this.rdmDevicesView.RdmDevicesViewModel, rdmManager);
            this.rdmDevicesView.TopologyTreeDataGridView.RdmTreeGridViewModel.Initialize(runTimeModel);
            this.rdmDevicesView.RdmDevicesViewModel.RdmTreeGridViewModel = this.rdmDevicesView.TopologyTreeDataGridView.RdmTreeGridViewModel;
            this.rdmDevicesView.TopologyTreeDataGridView.TopologyTreeGrid.SelectionChanged += this.HandleRdmDeviceGridSelectionChanged;

            this.rdmStatusMessagesView.RdmStatusMessagesViewModel = new Sympholight.Rdm.ViewModel.RdmStatusMessagesViewModel(this.RdmAreaViewModel, runTimeModel);
        }

        private void HandleRdmElementChanged(object sender, Torverex.Devices.Rdm.Model.RdmModelElementChangedEventArgs e)
        {
            // Only Added events are handled. If the added element's id is already in the
            // selection, the selection is re-applied after the dispatcher has run its
            // higher-priority work.
            if (e.EventType == Torverex.Devices.Rdm.Model.RdmModelEventType.Added)
            {
                if (this._selectionManager.RdmSelection.Contains(e.ModelElementId))
                {
                    // The snapshot is taken now so the deferred call uses the selection as it was
                    // when the event arrived, not whatever the selection holds later.
                    List<object> currentSelection = this._selectionManager.RdmSelection.Cast<object>().ToList();

                    // If there is no current Application, nothing is queued and the selection is
                    // not re-applied.
                    Application.Current?.Dispatcher.InvokeAsync(() =>
                    {
                        this._selectionManager.AddSelection(currentSelection);
                    }, System.Windows.Threading.DispatcherPriority.SystemIdle);
                }
            }
        }

        private void HandleSelectionManagerSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a fully cleared selection is mirrored into the grid. Partial changes leave the
            // grid rows as they are.
            if (this._selectionManager.RdmSelection.Count == 0)
            {
                this.rdmDevicesView.TopologyTreeDataGridView.TopologyTreeGrid.UnselectAll();
            }
        }

        private void HandleRdmDeviceGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<Sympholight.Rdm.ViewModel.TopologyElementViewModel> selectedSourceRdmItems = new List<Sympholight.Rdm.ViewModel.TopologyElementViewModel>();
            List<object> selectedModelElementItem = new List<object>();

            // Items that are not TopologyElementViewModel are skipped. Each kept item adds its
            // view model to one list and its element id to the other, so both lists stay in the
            // same order: selecting two device rows gives two view models and two ids.
            foreach (var item in this.rdmDevicesView.TopologyTreeDataGridView.TopologyTreeGrid.SelectedItems)
            {
                if (item is Sympholight.Rdm.ViewModel.TopologyElementViewModel modelElement)
                {
                    selectedSourceRdmItems.Add(modelElement);
                    selectedModelElementItem.Add(modelElement.TopologyElement.Id);
                }
            }

            // An empty grid selection is not pushed to the manager, but the view model is still
            // notified below, with an empty list.
            if (selectedModelElementItem.Count > 0)
            {
                Application.Current?.Dispatcher.InvokeAsync(() =>
                {
                    this._selectionManager.AddSelection(selectedModelElementItem);
                }, System.Windows.Threading.DispatcherPriority.SystemIdle);
            }

            // This event is raised synchronously, before the deferred AddSelection above has run.
            this.RdmAreaViewModel.RaiseRdmDeviceSelectionChanged(new ValueEventArgs<List<Sympholight.Rdm.ViewModel.TopologyElementViewModel>>(selectedSourceRdmItems));
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
