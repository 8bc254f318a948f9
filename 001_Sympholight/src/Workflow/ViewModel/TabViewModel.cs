using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using ICommand = System.Windows.Input.ICommand;
using CommandManager = Sympholight.Commands.CommandManager;
using Torverex.Contracts.Internal.EventArgs;
using Sympholight.Commands;
using Sympholight.Common.Commands;
using Sympholight.Workflow.NetworkUI;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// View model of one tab of the workflow editor: the blocks of the workflow model shown on the
    /// tab (<see cref="IDesignTimeBlock.ShowTab" />), the wires between them, the selection and the
    /// zoom of the tab.
    /// </summary>
    public class TabViewModel : AbstractModelBase, IDisposable
    {
        private readonly WorkflowViewModel _owner;
        private readonly Guid _id;
        private readonly ICommandManager _undoRedoManager;
        private readonly CommandManager.FocusDelegate _setFocus;
        private readonly ObservableCollection<BlockViewModel> _blocks = new ObservableCollection<BlockViewModel>();
        private readonly ObservableCollection<ConnectionViewModel> _connections = new ObservableCollection<ConnectionViewModel>();
        private readonly WorkflowSelectionManager _selectionManager = new WorkflowSelectionManager();
        private readonly IWorkflowTabModel _tab;
        private string _name;
        private bool _isDirty;
        private double _contentScale = 1.0d;
        private ICommand _fitViewToContent;
        private ICommand _saveTab;
        private ICommand _exportTemplate;

        public TabViewModel(WorkflowViewModel owner, Guid tabId, ICommandManager undoRedoManager, CommandManager.FocusDelegate setFocus)
        {
            _owner = owner;
            _id = tabId;
            _undoRedoManager = undoRedoManager;
            _setFocus = setFocus;

            _tab = owner.WorkflowModel.GetTab(tabId);
            // A template instance's tab is in the model's template edit list.
            for (int i = 0; _tab == null && i < owner.WorkflowModel.TemplateEditList.Count; ++i)
            {
                if (owner.WorkflowModel.TemplateEditList[i].TabIdentifier == tabId)
                    _tab = owner.WorkflowModel.TemplateEditList[i];
            }
            if (_tab != null)
            {
                _name = _tab.TabName;
                _tab.TabNameChanged += HandleTabNameChanged;
            }

            IDesignTimeWorkflowModel model = owner.WorkflowModel;
            for (int i = 0; i < model.Blocks.Count; ++i)
            {
                AddBlock(model.Blocks[i]);
            }
            model.BlocksChanged += HandleBlocksChanged;
            _selectionManager.Selection.CollectionChanged += HandleSelectionChanged;
        }

        /// <summary>
        /// Raised when the view is asked to fit its zoom to the blocks of the tab.
        /// </summary>
        public event EventHandler FitViewToContentRequested;

        public WorkflowViewModel Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Identifier of the tab in the workflow model.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
            set { if (value != _name) { _name = value; OnPropertyChanged(nameof(Name)); } }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { if (value != _isDirty) { _isDirty = value; OnPropertyChanged(nameof(IsDirty)); } }
        }

        public ICommandManager UndoRedoManager
        {
            get { return _undoRedoManager; }
        }

        public CommandManager.FocusDelegate SetFocusDelegate
        {
            get { return _setFocus; }
        }

        public ObservableCollection<BlockViewModel> Blocks
        {
            get { return _blocks; }
        }

        public ObservableCollection<ConnectionViewModel> Connections
        {
            get { return _connections; }
        }

        public WorkflowSelectionManager SelectionManager
        {
            get { return _selectionManager; }
        }

        /// <summary>
        /// Zoom of the tab's content (1 = 100 %).
        /// </summary>
        public double ContentScale
        {
            get { return _contentScale; }
            set
            {
                if (Math.Abs(value - _contentScale) > double.Epsilon)
                {
                    _contentScale = value;
                    OnPropertyChanged(nameof(ContentScale));
                }
            }
        }

        public ICommand FitViewToContent
        {
            get
            {
                return _fitViewToContent ?? (_fitViewToContent = new RelayCommand(
                               param => FitViewToContentRequested?.Invoke(this, EventArgs.Empty),
                               param => _blocks.Count > 0));
            }
        }

        public ICommand SaveTab
        {
            get { return _saveTab ?? (_saveTab = new RelayCommand(OnExecuteSaveTab, OnCanExecuteSaveTab)); }
        }

        public ICommand ExportTemplate
        {
            get { return _exportTemplate ?? (_exportTemplate = new RelayCommand(OnExecuteExportTemplate, OnCanExecuteExportTemplate)); }
        }

        /// <summary>
        /// The block view model of the given block, or null when the block is not on this tab.
        /// </summary>
        public BlockViewModel FindBlock(Guid blockId)
        {
            for (int i = 0; i < _blocks.Count; ++i)
            {
                if (_blocks[i].Id == blockId)
                {
                    return _blocks[i];
                }
            }
            return null;
        }

        public void UnselectAllConnections()
        {
            for (int i = 0; i < _connections.Count; ++i)
            {
                _connections[i].IsSelected = false;
            }
            _selectionManager.UpdateSelectionConnection(new List<IDesignTimeConnection>());
        }

        public void UnselectAllSignalFlags()
        {
            for (int i = 0; i < _blocks.Count; ++i)
            {
                UnselectSignalFlags(_blocks[i].InputDataConnectors);
                UnselectSignalFlags(_blocks[i].OutputDataConnectors);
                UnselectSignalFlags(_blocks[i].InputEventConnectors);
                UnselectSignalFlags(_blocks[i].OutputEventConnectors);
            }
            _selectionManager.UpdateSelectionSignalFlags(new List<SignalFlagViewModel>());
        }

        public virtual void Dispose()
        {
            _owner.WorkflowModel.BlocksChanged -= HandleBlocksChanged;
            if (_tab != null)
            {
                _tab.TabNameChanged -= HandleTabNameChanged;
            }
            for (int i = 0; i < _blocks.Count; ++i)
            {
                _blocks[i].Dispose();
            }
            _blocks.Clear();
            _connections.Clear();
        }

        /// <summary>
        /// A plain workflow tab is saved with the show; only template tabs save on their own.
        /// </summary>
        protected virtual void OnExecuteSaveTab(object parameter)
        {
        }

        protected virtual bool OnCanExecuteSaveTab(object parameter)
        {
            return false;
        }

        protected virtual void OnExecuteExportTemplate(object parameter)
        {
        }

        protected virtual bool OnCanExecuteExportTemplate(object parameter)
        {
            return false;
        }

        private static void UnselectSignalFlags(IList<ConnectorViewModel> connectors)
        {
            for (int i = 0; i < connectors.Count; ++i)
            {
                PortViewModel port = connectors[i] as PortViewModel;
                if (port == null)
                    continue;
                for (int n = 0; n < port.SignalFlags.Count; ++n)
                {
                    port.SignalFlags[n].IsSelected = false;
                }
            }
        }

        private void AddBlock(IDesignTimeBlock block)
        {
            if (block.ShowTab == _id && FindBlock(block.Id) == null)
            {
                _blocks.Add(new BlockViewModel(this, block));
            }
        }

        private void HandleBlocksChanged(object sender, ListChangedEventArgs<IDesignTimeBlock> e)
        {
            if (e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; ++i)
                {
                    AddBlock(e.NewItems[i]);
                }
            }
            if (e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; ++i)
                {
                    BlockViewModel block = FindBlock(e.OldItems[i].Id);
                    if (block != null)
                    {
                        _blocks.Remove(block);
                        block.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// A block view model is selected while its block is in the selection manager's selection.
        /// </summary>
        private void HandleSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < _blocks.Count; ++i)
            {
                _blocks[i].IsSelected = _selectionManager.Selection.Contains(_blocks[i].Block);
            }
        }

        private void HandleTabNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            Name = e.NewValue;
        }
    }
}
