using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sympholight.Commands.Workflow;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// The workflow editor of the Automation tab. Its data context is the <see cref="WorkflowViewModel" />;
    /// the block library gets a <see cref="NewBlockLibraryViewModel" /> over the same model. Moving a
    /// block, joining two ports and dropping a library entry are recorded as undoable commands.
    /// </summary>
    public partial class WorkFlowEditorView : UserControl
    {
        private FrameworkElement _movedBlock;
        private PortViewModel _draggedPort;
        private Point _dragStart;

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
            WorkflowViewModel viewModel = ViewModel;
            BlockLibrary.DataContext = viewModel == null ? null : new NewBlockLibraryViewModel(viewModel) { DesignTimeWorkflowModel = viewModel.WorkflowModel };
        }

        private void HandleLibraryItemInitialized(object sender, EventArgs e)
        {
            new BlockLibraryDragBehavior().Attach((FrameworkElement)sender);
        }

        private void HandleBlockMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _movedBlock = (FrameworkElement)sender;
            _dragStart = e.GetPosition(WorkflowContent);
            WorkflowContent.CaptureMouse();
            e.Handled = true;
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
