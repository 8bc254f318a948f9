using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sympholight.Commands.Workflow;
using Sympholight.Workflow.NetworkUI;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// The workflow editor of the Automation tab. Its data context is the <see cref="WorkflowViewModel" />;
    /// the block library gets a <see cref="NewBlockLibraryViewModel" /> over the same model. Moving a
    /// block, joining two ports, dropping a library entry, selecting and deleting blocks are recorded
    /// as undoable commands; a double-click on a block opens the settings dialog of its type. Tabs are
    /// picked, added, removed and renamed in the tab list above the content.
    /// </summary>
    public partial class WorkFlowEditorView : UserControl
    {
        private FrameworkElement _movedBlock;
        private PortViewModel _draggedPort;
        private Point _dragStart;
        private TabViewModel _shownTab;

        public WorkFlowEditorView()
        {
            InitializeComponent();
            DataContextChanged += HandleDataContextChanged;
        }

        private WorkflowViewModel ViewModel
        {
            get { return DataContext as WorkflowViewModel; }
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WorkflowViewModel oldViewModel = e.OldValue as WorkflowViewModel;
            if (oldViewModel != null)
                oldViewModel.PropertyChanged -= HandleViewModelPropertyChanged;
            WorkflowViewModel viewModel = ViewModel;
            if (viewModel != null)
                viewModel.PropertyChanged += HandleViewModelPropertyChanged;
            ShowTab(viewModel == null ? null : viewModel.CurrentTab);
            BlockLibrary.DataContext = viewModel == null ? null : new NewBlockLibraryViewModel(viewModel) { DesignTimeWorkflowModel = viewModel.WorkflowModel };
        }

        private void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(WorkflowViewModel.CurrentTab))
                ShowTab(ViewModel.CurrentTab);
        }

        /// <summary>
        /// Follows the current tab's requests to fit the view to its blocks.
        /// </summary>
        private void ShowTab(TabViewModel tab)
        {
            if (_shownTab != null)
                _shownTab.FitViewToContentRequested -= HandleFitViewToContentRequested;
            _shownTab = tab;
            if (tab != null)
                tab.FitViewToContentRequested += HandleFitViewToContentRequested;
        }

        /// <summary>
        /// Zooms so that all blocks of the tab fill the visible part of the content, and scrolls to them.
        /// </summary>
        private void HandleFitViewToContentRequested(object sender, EventArgs e)
        {
            TabViewModel tab = (TabViewModel)sender;
            Rect bounds = Rect.Empty;
            foreach (BlockViewModel block in tab.Blocks)
            {
                int rows = Math.Max(block.InputDataConnectors.Count + block.InputEventConnectors.Count, block.OutputDataConnectors.Count + block.OutputEventConnectors.Count);
                bounds.Union(new Rect(block.X, block.Y, ConnectorPositionConverter.BlockWidth, ConnectorPositionConverter.HeaderHeight + rows * ConnectorPositionConverter.RowHeight));
            }
            double scale = Math.Min(ContentScroller.ViewportWidth / bounds.Width, ContentScroller.ViewportHeight / bounds.Height);
            tab.ContentScale = scale;
            ContentScroller.ScrollToHorizontalOffset(bounds.X * scale);
            ContentScroller.ScrollToVerticalOffset(bounds.Y * scale);
        }

        /// <summary>
        /// Ctrl and the mouse wheel zoom the content.
        /// </summary>
        private void HandleContentMouseWheel(object sender, MouseWheelEventArgs e)
        {
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            if (tab == null || (Keyboard.Modifiers & ModifierKeys.Control) == 0)
                return;
            tab.ContentScale *= e.Delta > 0 ? 1.1 : 1 / 1.1;
            e.Handled = true;
        }

        /// <summary>
        /// A tab picked in the tab list becomes the model's current tab, which the content shows.
        /// </summary>
        private void HandleTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabViewModel tab = TabList.SelectedItem as TabViewModel;
            if (tab == null || tab == ViewModel.CurrentTab)
                return;
            // An open template instance's tab is made current by the model again.
            if (tab is TemplateViewModel)
                ViewModel.WorkflowModel.OpenTemplateInstanceForEditing(((TemplateViewModel)tab).TemplateBlockId);
            else
                ViewModel.WorkflowModel.CurrentTab = ViewModel.WorkflowModel.GetTab(tab.Id);
        }

        /// <summary>
        /// Adds a tab named after the model's initial tab with the first free number.
        /// </summary>
        private void HandleAddTabClick(object sender, RoutedEventArgs e)
        {
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            if (tab == null)
                return;
            IDesignTimeWorkflowModel model = ViewModel.WorkflowModel;
            int number = model.TabList.Count + 1;
            while (model.GetTab(DesignTimeWorkflowModel.InitialTabName + " " + number) != null)
                ++number;
            tab.UndoRedoManager.RecordCommand(new CreateWorkflowTabCommand(model, DesignTimeWorkflowModel.InitialTabName + " " + number, tab.SetFocusDelegate));
        }

        /// <summary>
        /// Removes the shown tab with its blocks (the model keeps at least one tab).
        /// </summary>
        private void HandleRemoveTabClick(object sender, RoutedEventArgs e)
        {
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            TemplateViewModel templateTab = tab as TemplateViewModel;
            if (templateTab != null)
            {
                tab.UndoRedoManager.RecordCommand(new CloseTemplateInstanceCommand(ViewModel.WorkflowModel, templateTab.TemplateBlockId, tab.SelectionManager, tab.SetFocusDelegate));
                ViewModel.WorkflowModel.CurrentTab = ViewModel.WorkflowModel.TabList[0];
            }
            else if (tab != null)
                tab.UndoRedoManager.RecordCommand(new RemoveWorkflowTabCommand(ViewModel.WorkflowModel, tab.Id, tab.SetFocusDelegate));
        }

        private void HandleTabNameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                RenameTab();
        }

        private void HandleTabNameLostFocus(object sender, RoutedEventArgs e)
        {
            RenameTab();
        }

        /// <summary>
        /// The name box's text becomes the shown tab's name.
        /// </summary>
        private void RenameTab()
        {
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            if (tab != null && !(tab is TemplateViewModel) && TabName.Text != tab.Name)
                tab.UndoRedoManager.RecordCommand(new RenameWorkflowTabCommand(ViewModel.WorkflowModel, tab.Id, TabName.Text, tab.SetFocusDelegate));
        }

        private void HandleLibraryItemInitialized(object sender, EventArgs e)
        {
            new BlockLibraryDragBehavior().Attach((FrameworkElement)sender);
        }

        /// <summary>
        /// A click selects the block (with Ctrl, adds it to or takes it from the selection) and
        /// starts moving it; a double-click opens its settings dialog.
        /// </summary>
        private void HandleBlockMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BlockViewModel block = (BlockViewModel)((FrameworkElement)sender).DataContext;
            WorkflowContent.Focus();
            e.Handled = true;
            if (e.ClickCount == 2)
            {
                OpenBlockDialog(block);
                return;
            }
            bool toggle = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (toggle || !block.IsSelected)
            {
                List<Guid> blockIds = toggle ? SelectedBlockIds(block.Owner) : new List<Guid>();
                if (!blockIds.Remove(block.Id))
                    blockIds.Add(block.Id);
                Select(block.Owner, blockIds);
            }
            _movedBlock = (FrameworkElement)sender;
            _dragStart = e.GetPosition(WorkflowContent);
            WorkflowContent.CaptureMouse();
        }

        /// <summary>
        /// Opens the template block's instance in its own tab, which becomes the current tab.
        /// </summary>
        private void HandleEditTemplateInstanceClick(object sender, RoutedEventArgs e)
        {
            BlockViewModel block = (BlockViewModel)((FrameworkElement)sender).DataContext;
            block.Owner.UndoRedoManager.RecordCommand(new EditTemplateInstanceCommand(ViewModel.WorkflowModel, block.Id, block.Owner.SetFocusDelegate));
        }

        /// <summary>
        /// A click on the empty content clears the selection.
        /// </summary>
        private void HandleContentMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WorkflowContent.Focus();
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            if (tab != null && tab.SelectionManager.Selection.Count > 0)
                Select(tab, new List<Guid>());
        }

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            e.CanExecute = tab != null && tab.SelectionManager.Selection.Count > 0;
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            TabViewModel tab = ViewModel.CurrentTab;
            tab.UndoRedoManager.RecordCommand(new DeleteDesignTimeBlockCommand(tab.Owner.WorkflowModel, Guid.Empty, SelectedBlockIds(tab), tab.SelectionManager, tab.SetFocusDelegate));
        }

        private static List<Guid> SelectedBlockIds(TabViewModel tab)
        {
            List<Guid> blockIds = new List<Guid>();
            foreach (IDesignTimeBlock block in tab.SelectionManager.Selection)
            {
                if (block != null)
                    blockIds.Add(block.Id);
            }
            return blockIds;
        }

        private static void Select(TabViewModel tab, IList<Guid> blockIds)
        {
            tab.UndoRedoManager.RecordCommand(new WorkflowSelectionCommand(Guid.Empty, tab.Owner.WorkflowModel, blockIds, tab.SelectionManager, false));
        }

        /// <summary>
        /// Opens the settings dialog of the block's type, if it has one, modally and owned by the
        /// main window; each dialog takes the frontend, the undo manager and the block.
        /// </summary>
        private static void OpenBlockDialog(BlockViewModel block)
        {
            Type dialogType = WorkflowConfigurationDialogMapping.GetBlockConfigurationDialog(block.Block.Type);
            if (dialogType == null)
                return;
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            Window dialog = (Window)Activator.CreateInstance(dialogType, mainWindow.Frontend, (Sympholight.Commands.CommandManager)block.Owner.UndoRedoManager, block.Block);
            dialog.Owner = mainWindow;
            dialog.ShowDialog();
        }

        private void HandlePortMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _draggedPort = ((FrameworkElement)sender).DataContext as PortViewModel;
            _dragStart = e.GetPosition(WorkflowContent);
            DragLine.X1 = DragLine.X2 = _dragStart.X;
            DragLine.Y1 = DragLine.Y2 = _dragStart.Y;
            DragLine.Visibility = Visibility.Visible;
            WorkflowContent.CaptureMouse();
            e.Handled = true;
        }

        private void HandleContentMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(WorkflowContent);
            if (_movedBlock != null)
            {
                _movedBlock.RenderTransform = new TranslateTransform(position.X - _dragStart.X, position.Y - _dragStart.Y);
            }
            else if (_draggedPort != null)
            {
                DragLine.X2 = position.X;
                DragLine.Y2 = position.Y;
            }
        }

        private void HandleContentMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(WorkflowContent);
            WorkflowContent.ReleaseMouseCapture();
            if (_movedBlock != null)
            {
                MoveBlock((BlockViewModel)_movedBlock.DataContext, position - _dragStart, _movedBlock.ActualWidth, _movedBlock.ActualHeight);
                _movedBlock.RenderTransform = null;
                _movedBlock = null;
            }
            else if (_draggedPort != null)
            {
                DragLine.Visibility = Visibility.Collapsed;
                FrameworkElement target = WorkflowContent.InputHitTest(position) as FrameworkElement;
                PortViewModel targetPort = target == null ? null : target.DataContext as PortViewModel;
                if (targetPort != null && targetPort != _draggedPort)
                {
                    TabViewModel tab = _draggedPort.Owner.Owner;
                    tab.UndoRedoManager.RecordCommand(new CreateDesignTimeConnectionCommand(tab.Owner.WorkflowModel, Guid.Empty, _draggedPort, targetPort, tab.SetFocusDelegate));
                }
                _draggedPort = null;
            }
        }

        /// <summary>
        /// The move command takes the block's new centre and its size.
        /// </summary>
        private static void MoveBlock(BlockViewModel block, Vector offset, double width, double height)
        {
            if (offset.X == 0 && offset.Y == 0)
                return;
            TabViewModel tab = block.Owner;
            tab.UndoRedoManager.RecordCommand(new MoveWorkflowBlocksCommand(tab.Owner.WorkflowModel, new[] { block.Id },
                new[] { block.X + offset.X + width / 2 }, new[] { block.Y + offset.Y + height / 2 }, new[] { width }, new[] { height }, tab.SetFocusDelegate));
        }

        /// <summary>
        /// A library entry dropped on the content becomes a block of the current tab at the drop
        /// point; a template entry becomes an instance of the template.
        /// </summary>
        private void HandleContentDrop(object sender, DragEventArgs e)
        {
            TreeNodeItemBase node = e.Data.GetData(NewBlockLibraryViewModel.DragDropNodePath) as TreeNodeItemBase;
            TabViewModel tab = ViewModel == null ? null : ViewModel.CurrentTab;
            if (node == null || tab == null)
                return;
            Point position = e.GetPosition(WorkflowContent);
            IDesignTimeWorkflowModel model = tab.Owner.WorkflowModel;
            if (node.IsTemplate)
            {
                tab.UndoRedoManager.RecordCommand(new CreateTemplateInstanceCommand(Guid.NewGuid(), model, position.X, position.Y, tab.Id, node.TemplateId, WorkflowScheduleModes.Unspecified, tab.SetFocusDelegate));
            }
            else if (node.BlockType != null)
            {
                tab.UndoRedoManager.RecordCommand(new CreateDesignTimeBlockCommand(Guid.Empty, Guid.Empty, model, node.BlockType, position.X, position.Y, tab.Id,
                    node.TargetId ?? string.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty, tab.SetFocusDelegate));
            }
        }
    }
}
