/*
 * Code-behind for a multi-select tree of device elements that handles its command, context-menu
 * and drag-and-drop events. It routes edits to the view model, or to the undo manager as recorded
 * commands. Commands stay disabled until Initialize supplies the selection manager, editors,
 * layout objects and content helper and then sets _canModify. A dragged selection dropped on a
 * group is merged into that group. The edit-group commands enter a mode in which the 3D selection
 * defines the group's members, and they then either record the difference as commands or revert
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MultiSelectTreeViewLib.Controls;
using Sympholight.Editor;
using Sympholight.Editor.Undo;
using Sympholight.Wave3D;
using Sympholight.Wave3D.Tools;
using SympholightCore.Arrangement;

namespace Renbevel.DeviceTree
{
    /// <summary>
    /// Interaction logic for DeviceTreeControl.xaml
    /// </summary>
    public partial class DeviceTreeControl
    {
        /// <summary>
        /// Registers the configuration property with a change callback, so every new value,
        /// including null, reaches the view model.
        /// </summary>
        public static DependencyProperty WaveCanvasConfigurationProperty = DependencyProperty.Register(
            "WaveCanvasConfiguration", typeof(WaveCanvasConfiguration), typeof(DeviceTreeControl),
            new PropertyMetadata(default(WaveCanvasConfiguration), WaveCanvasConfigurationProperty_changed));

        public static DependencyProperty IsInEditGroupModeProperty = DependencyProperty.Register(
            nameof(IsInEditGroupMode), typeof(bool), typeof(DeviceTreeControl), 
            new FrameworkPropertyMetadata(default(bool)));

        /// <summary>
        /// Key under which the dragged selection is stored and later read back on drop; the drop
        /// handler ignores data stored under any other key.
        /// </summary>
        private const string FormatString = "DeviceTreeSelection";

        /// <summary>
        /// Stays false until Initialize finishes. While it is false, the CanExecute handlers leave
        /// CanExecute at its default of false, and the executed handlers that test it return at
        /// once.
        /// </summary>
        private bool _canModify = false;
        private Point _startPoint;
        private PatchEditor _patchEditor;
        private AddressEditor _addressEditor;
        private Renbevel.Undo.CommandManager _undoRedoManager;
        private LayoutManager _layoutManager;
        private LayoutModel _layoutModel;
        private SelectionManager _selectionManager;

        private readonly DeviceTreeViewModel _viewModel;

        public DeviceTreeControl()
        {
            _viewModel = new DeviceTreeViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Static property-change callback that ignores senders other than DeviceTreeControl and
        /// passes the new value, possibly null, to the instance.
        /// </summary>
        private static void WaveCanvasConfigurationProperty_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DeviceTreeControl;
            if (control == null)
                return;

            var config = e.NewValue as WaveCanvasConfiguration;
            control.SetWaveCanvasConfiguration(config);
        }

        private void SetWaveCanvasConfiguration(WaveCanvasConfiguration config)
        {
            ViewModel.Configuration = config;
        }

        public DeviceTreeViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
        }

        public WaveCanvasConfiguration WaveCanvasConfiguration
        {
            get
            {
                return (WaveCanvasConfiguration) GetValue(WaveCanvasConfigurationProperty);
            }
            set
            {
                SetValue(WaveCanvasConfigurationProperty, value);
            }
        }

        public bool IsInEditGroupMode
        {
            get
            {
                return (bool) GetValue(IsInEditGroupModeProperty);
            }
            set
            {
                SetValue(IsInEditGroupModeProperty, value);
            }
        }

        /// <summary>
        /// Must run before any editing command is used; the undo manager is taken from the address
        /// editor rather than passed in.
        /// </summary>
        internal void Initialize(SelectionManager selectionManager, PatchEditor patchEditor, AddressEditor addressEditor,
            LayoutManager layoutManager, LayoutModel layoutModel, ContentHelper contentHelper)
        {
            _selectionManager = selectionManager;
            _patchEditor = patchEditor;
            _addressEditor = addressEditor;
            _layoutManager = layoutManager;
            _layoutModel = layoutModel;
            _undoRedoManager = addressEditor.UndoRedoManager;

            // The root nodes must exist before Root.Children is assigned as the tree's items
            // source.
            ViewModel.CreateRootNodes();
            TreeView.ItemsSource = ViewModel.Root.Children;

            ViewModel.SelectionManager = selectionManager;
            ViewModel.ContentHelper = contentHelper;

            // Set last, so that commands enable only once every collaborator above has been
            // assigned.
            _canModify = true;
        }

        /// <summary>
        /// Both layout commands differ only in the dimension (D2 here, D3 below), and each passes
        /// the address editor's SetFocus to the command.
        /// </summary>
        private void Create2DLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;
            _undoRedoManager.RecordCommand(new CreateLayoutCommand(_patchEditor, _layoutManager, _layoutModel,
                DeviceDimension.D2, _addressEditor.SetFocus));
        }

        private void Create3DLayoutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;
            _undoRedoManager.RecordCommand(new CreateLayoutCommand(_patchEditor, _layoutManager, _layoutModel,
                DeviceDimension.D3, _addressEditor.SetFocus));
        }

        private void DeleteSelectionCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            if (TreeView.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
            }
        }

        private void DeleteSelectionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            ViewModel.DeleteSelection();
        }

        private void ToggleIdentifyControllersExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;
            // IsChecked is nullable, so an indeterminate button maps to false.
            if (_selectionManager != null)
                _selectionManager.IdentifyControllersMode = IdentifyControllersButton.IsChecked.GetValueOrDefault();
        }

        private void CanRenameItemCmdExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            // The cast assumes the selected item is a DeviceElement; renaming needs exactly one
            // selected item, and it must be editable.
            if (TreeView.SelectedItems.Count == 1 && ((DeviceElement) TreeView.SelectedItems[0]).IsEditable)
            {
                e.CanExecute = true;
            }
        }

        private void RenameItemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            if (TreeView.SelectedItems.Count == 1)
            {
                var element = ((DeviceElement) TreeView.SelectedItems[0]);
                // Repeats the single-item and editable checks from CanRenameItemCmdExecute before
                // setting IsEditing.
                if (element.IsEditable)
                    element.IsEditing = true;
            }
        }

        private void OnExpandClick(object sender, RoutedEventArgs e)
        {
            // Expands every selected element and does not check _canModify.
            foreach (var item in TreeView.SelectedItems)
            {
                ((DeviceElement) item).IsExpanded = true;
            }
        }

        private void OnAddFixturesToGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            // Requires at least one 3D selection entry and exactly one selected group in the tree.
            if (_selectionManager.Control3DSelection.Count>0 && TreeView.SelectedItems.Count == 1 && TreeView.SelectedItems[0] is GroupDeviceElement)
                e.CanExecute = true;
        }

        private void OnAddFixturesToGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selection = TreeView.SelectedItems;
            var control3DSelection = _selectionManager.Control3DSelection;
            // Repeats the CanExecute conditions, so the command does nothing when invoked in any
            // other state.
            if (!_canModify || control3DSelection.Count <= 0 || selection.Count != 1 ||
                !(selection[0] is GroupDeviceElement)) return;
            var group = ((GroupDeviceElement) selection[0]).Group;
            // extract indexes of LayoutItem
            var itemIndexes = new List<int>(control3DSelection.Count);
            // Each entry pairs an index with an object, and only indexes whose object is a
            // LayoutItem are kept; for example, {(0, LayoutItem), (3, other), (5, LayoutItem)}
            // yields [0, 5].
            foreach (var tuple in control3DSelection)
            {
                if (tuple.Item2 is LayoutItem)
                {
                    itemIndexes.Add(tuple.Item1);
                }
            }
            _undoRedoManager.RecordCommand(new AddFixturesToLayoutGroupCommand(group, itemIndexes.ToArray(), group.Name,
                _addressEditor.SetFocus));
        }

        private void OnMergeGroupsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            // A null parameter means no target was chosen, so the command is enabled only when
            // mergeable layout groups exist. A parameter, such as the group set on each context
            // menu item, always enables it.
            if (e.Parameter == null)
            {
                e.CanExecute = ViewModel.GetMergeableLayoutGroups().Count > 0;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        private void OnMergeGroupsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var list = ViewModel.GetMergeableLayoutGroups();
            var target = e.Parameter as GroupDeviceElement;
            if (target == null)
            {
                target = TreeView.LastSelectedItem as GroupDeviceElement;
                list.Remove(target?.Group);
            }

            if (list.Count > 0 && target != null)
                ViewModel.MergeGroups(list, target.Group);
        }

        private void ContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // The submenu is rebuilt on every opening, so it is cleared first to keep entries from
            // piling up.
            MergeGroupsMenuItem.Items.Clear();
            var list = ViewModel.GetMergeableGroups();
            if (list.Count == 0)
            {
                MergeGroupsMenuItem.IsEnabled = false;
            }
            else
            {
                MergeGroupsMenuItem.IsEnabled = true;
                foreach (var item in list)
                {
                    // Each entry passes its group as the command parameter, which
                    // OnMergeGroupsCmdExecuted uses directly as the merge target.
                    var menuItem = new MenuItem
                    {
                        Header = item.DisplayName,
                        Command = UiCommands.MergeGroups,
                        CommandParameter = item,
                    };
                    MergeGroupsMenuItem.Items.Add(menuItem);
                }
            }
        }

        private void TreeView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where the press happened so that TreeView_OnMouseMove can measure the drag
            // distance.
            _startPoint = e.GetPosition(TreeView);
        }

        private void TreeView_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!ViewModel.CanDragSelection())
                    return;

                var position = e.GetPosition(TreeView);
                var diff = _startPoint - position;
                // A drag starts only once the pointer moves farther than the system minimum on
                // either axis. With a minimum of 4, a press at (10,10) and a move to (15,11) gives
                // |diff.X| = 5, which starts the drag.
                if (SystemParameters.MinimumHorizontalDragDistance < Math.Abs(diff.X) || SystemParameters.MinimumVerticalDragDistance < Math.Abs(diff.Y))
                {
                    // The whole current selection is carried under FormatString as a move
                    // operation.
                    DragDrop.DoDragDrop(this, new DataObject(FormatString, TreeView.SelectedItems, true), DragDropEffects.Move);
                }
            }
        }

        private void TreeView_OnDrop(object sender, DragEventArgs e)
        {
            var data = e.Data.GetData(FormatString);
            if (data != null)
            {
                // The target group is taken from the DataContext of the TextBlock under the
                // pointer. Drops on other elements, or payloads that are not an
                // IList<DeviceElement>, do nothing.
                var tb = e.OriginalSource as TextBlock;
                var items = data as IList<DeviceElement>;
                var destination = tb?.DataContext as GroupDeviceElement;
                if (destination != null && items != null && items.Count > 0)
                {
                    // Holding Control keeps the source groups after the merge; otherwise they are
                    // deleted.
                    bool deleteSource = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.None;

                    var sourceGroups = new List<LayoutGroup>(items.Count);
                    foreach (var item in items)
                    {
                        // Only groups are merged, and the destination group itself is skipped so
                        // it is neither merged into itself nor deleted.
                        if (item is GroupDeviceElement && ((GroupDeviceElement)item).Group != destination.Group)
                            sourceGroups.Add(((GroupDeviceElement)item).Group);
                    }

                    // The merge and the optional delete run between CreateTransaction and
                    // CommitTransaction, so both are grouped under one named transaction.
                    int transaction=_undoRedoManager.CreateTransaction("Merging groups", "Merging group into another group");
                    ViewModel.MergeGroups(sourceGroups, destination.Group);
                    if(deleteSource)
                        ViewModel.DeleteGroups(sourceGroups);
                    _undoRedoManager.CommitTransaction(transaction);
                }
            }
        }

        private void TreeView_OnSelectionChanged(object sender, EventArgs e)
        {
        }

        private void OnEnterEditGroupCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            if (TreeView.SelectedItems.Count == 1 && TreeView.SelectedItems[0] is GroupDeviceElement)
            {
                e.CanExecute = true;
            }
        }

        private void OnEnterEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!_canModify)
                return;

            if (TreeView.SelectedItems.Count == 1 && TreeView.SelectedItems[0] is GroupDeviceElement)
            {
                var group = ((GroupDeviceElement)TreeView.SelectedItems[0]).Group;
                var selWaveElems = new List<object>();
                // Each value in group.Items is used as an index into group.Layout.Elements, and
                // the element found there is added to the new selection.
                for (int ii = 0; ii < group.Items.Count; ++ii)
                {
                    selWaveElems.Add(group.Layout.Elements[group.Items[ii]]);
                }

                _selectionManager.ReplaceSelection(selWaveElems);

                // The new context handles 3D selection until Cleanup sets it back to null.
                WaveCanvasConfiguration.Selection3DManager.Context = new Selection3DModifyGroupContext(group, WaveCanvasConfiguration);
                IsInEditGroupMode = true;
            }
        }

        private void OnCancelEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Valid only while edit-group mode is active: if the context is not a
            // Selection3DModifyGroupContext the cast throws, and if it is null then Cleanup
            // receives null.
            var context = (Selection3DModifyGroupContext) WaveCanvasConfiguration.Selection3DManager.Context;
            Cleanup(context);
        }

        private void OnExitEditGroupCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var context = (Selection3DModifyGroupContext) WaveCanvasConfiguration.Selection3DManager.Context;
            // The changes must be recorded before Cleanup runs, because Cleanup clears the context
            // whose added and removed items are read here.
            UpdateGroupCommand(context);
            
            // CleanUp
            Cleanup(context);
        }

        internal void Cleanup(Selection3DModifyGroupContext context)
        {
            // Clear with revert runs on both exit and cancel; on exit, the group changes have
            // already been recorded as commands.
            context.Clear(revert: true);
            WaveCanvasConfiguration.Selection3DManager.Context = null;
            IsInEditGroupMode = false;
        }

        internal void UpdateGroupCommand(Selection3DModifyGroupContext context)
        {
            int transaction = _undoRedoManager.CreateTransaction("Update group elements",
                "Update layout group items according to selection");
            // Removals are recorded before additions, and both sit inside one transaction.
            _undoRedoManager.RecordCommand(new RemoveFixturesFromLayoutGroupCommand(context.Group, context.GetRemovedItems()));
            _undoRedoManager.RecordCommand(new AddFixturesToLayoutGroupCommand(context.Group, context.GetAddedItems(), context.Group.Name));
            _undoRedoManager.CommitTransaction(transaction);
        }
    }
}
