using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using Sympholight.ActionPad.Controls;
using Sympholight.ActionPad.EditorLibrary.ViewModel;
using Sympholight.Commands;
using SympholightCore.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// The ActionPad GUI editor of the Automation tab: the show's ActionPads with their pages (the
    /// target devices), one <see cref="GuiEditorControl"/> per ActionPad, and the property grid of
    /// the controls selected in the current editor. It is the editor document the ActionPad undo
    /// commands find, open and close editors through.
    /// </summary>
    public partial class GuiEditorWindow : UserControl, IEditorDocument
    {
        private readonly GuiEditorsListViewModel _editors = new GuiEditorsListViewModel();
        private GuiEditorCore _core;
        private GuiEditorConfiguration _configuration;
        private Point _dragStart;

        public GuiEditorWindow()
        {
            InitializeComponent();
            EditorTree.ItemsSource = _editors.Items;
            EditorTabs.ItemsSource = _editors.Items;
        }

        /// <summary>
        /// Hands the editor the core's ActionPad library and the program's undo history; the
        /// editors are opened for the ActionPads of the show, and again whenever a show is loaded.
        /// </summary>
        public void Initialize(ActionPadLibrary actionPadLibrary, MediaManager mediaManager, IShowFileManager showFileManager,
            GuiEditorConfiguration configuration, ICommandManager commandManager, Sympholight.Commands.CommandManager.FocusDelegate focus)
        {
            _configuration = configuration;
            _core = new GuiEditorCore(actionPadLibrary, mediaManager, showFileManager, this, commandManager, focus);
            PropertyGrid.Init(actionPadLibrary, commandManager, focus);
            showFileManager.ShowLoaded += HandleShowLoaded;
            OpenEditors();
        }

        public GuiEditorTreeItemViewModel FindEditor(Guid deviceId)
        {
            return _editors.Items.FirstOrDefault(editor => editor.Control != null && editor.Control.Spec.ID == deviceId);
        }

        public GuiEditorTreeItemViewModel CreateEditor(DesignTimeContentObject apRoot, bool activate)
        {
            return Open(apRoot, activate, -1);
        }

        public GuiEditorTreeItemViewModel CreateEditor(string name, int index, Guid deviceId)
        {
            var content = _core.ActionPadLibrary.DesignTimeContent;
            var apRoot = content.CreateObject(ApContent.Type, deviceId);
            apRoot.SetPropertyValue(BaseContentClass.PropertyDisplayName, name);
            apRoot.SetPropertyValue(BaseContentClass.PropertyIdentifier, content.GetUniqueIdentifier(apRoot.Type, name));
            return Open(apRoot, true, index);
        }

        public void DeleteEditor(GuiEditorTreeItemViewModel editor)
        {
            Close(editor);
            editor.Control.Spec.Owner.Remove(editor.Control.Spec);
        }

        private GuiEditorTreeItemViewModel Open(DesignTimeContentObject apRoot, bool activate, int index)
        {
            var name = apRoot.GetPropertyValue(BaseContentClass.PropertyDisplayName);
            if (string.IsNullOrEmpty(name))
            {
                name = apRoot.GetPropertyValue(BaseContentClass.PropertyIdentifier);
            }

            var control = new GuiEditorControl(_configuration, apRoot, _core);
            var editor = _editors.Add(name, new DocumentWindow { Title = name, Content = control }, activate, index);
            control.ControlManager.SelectionChanged += HandleControlSelectionChanged;
            control.Initialize();
            return editor;
        }

        private void Close(GuiEditorTreeItemViewModel editor)
        {
            if (_core.SelectedControlManager == editor.Control.ControlManager)
            {
                _core.SelectedControlManager = null;
                PropertyGrid.Clear();
            }

            editor.Control.ControlManager.SelectionChanged -= HandleControlSelectionChanged;
            _editors.Remove(editor);
            editor.Control.Dispose();
        }

        private void OpenEditors()
        {
            foreach (var editor in _editors.Items.ToList())
            {
                Close(editor);
            }

            foreach (var apRoot in _core.ActionPadLibrary.DesignTimeContent.GetElementsByClass(ApContent.Class))
            {
                Open(apRoot, _editors.Items.Count == 0, -1);
            }
        }

        private void HandleShowLoaded(object sender, EventArgs e)
        {
            // Show file manager events may arrive off the UI thread.
            if (Dispatcher.CheckAccess())
            {
                OpenEditors();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(OpenEditors));
            }
        }

        /// <summary>
        /// The editor whose tab is shown is the one the core edits and whose selection the property
        /// grid shows; its page is told that it is activated.
        /// </summary>
        private void TabsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != EditorTabs || _core == null)
            {
                return;
            }

            (EditorTabs.SelectedItem as GuiEditorTreeItemViewModel)?.Control.Activated();
            var manager = (EditorTabs.SelectedItem as GuiEditorTreeItemViewModel)?.Control.ControlManager;
            _core.SelectedControlManager = manager;
            ShowSelection(manager);
        }

        private void HandleControlSelectionChanged(object sender, EventArgs e)
        {
            if (sender == _core.SelectedControlManager)
            {
                ShowSelection((ControlManager)sender);
            }
        }

        private void ShowSelection(ControlManager manager)
        {
            var items = manager?.SelectedViewModels.Select(viewModel => new ActionPadElementItem(viewModel, manager.GetRuntimeJson(viewModel.Spec.ID.ToString()))).ToList();
            if (items == null || items.Count == 0)
            {
                PropertyGrid.Clear();
            }
            else
            {
                PropertyGrid.SetSubject(items, false, manager.IsEditable);
            }
        }

        /// <summary>
        /// A selected ActionPad shows its editor; a selected page is also made the editor's shown page.
        /// </summary>
        private void TreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var page = e.NewValue as PageTreeItemViewModel;
            var editor = page?.Parent ?? e.NewValue as GuiEditorTreeItemViewModel;
            if (editor == null)
            {
                return;
            }

            EditorTabs.SelectedItem = editor;
            if (page != null && editor.Control.ControlManager.GetActiveTabId() != page.Id)
            {
                editor.Control.ControlManager.EditorScriptHandler.SetActiveTabPage(page.Id);
            }
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            if (_core == null)
            {
                return;
            }

            var content = _core.ActionPadLibrary.DesignTimeContent;
            _core.UndoRedoManager.RecordCreateDeviceProjectCommand(this, content, Guid.Empty, Guid.NewGuid(), content.GetUniqueIdentifier(ApContent.Type, ApContent.Class.DisplayName));
        }

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _core != null && EditorTree.SelectedItem != null;
        }

        /// <summary>
        /// Deletes the selected page (with its controls) or the selected ActionPad, recorded for undo.
        /// </summary>
        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (EditorTree.SelectedItem is PageTreeItemViewModel page)
            {
                _core.UndoRedoManager.RecordRemoveTabPageCommand(page.Parent.Control.Spec.ID, page.Id, page.Parent.Pages.IndexOf(page), page.Parent.Control.ControlManager);
            }
            else if (EditorTree.SelectedItem is GuiEditorTreeItemViewModel editor)
            {
                _core.UndoRedoManager.RecordRemoveDeviceProjectCommand(this, _editors, editor);
            }
        }

        private void TreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(EditorTree);
        }

        /// <summary>
        /// A page dragged onto an ActionPad (or one of its pages) is moved there.
        /// </summary>
        private void TreePreviewMouseMove(object sender, MouseEventArgs e)
        {
            var page = EditorTree.SelectedItem as PageTreeItemViewModel;
            var offset = e.GetPosition(EditorTree) - _dragStart;
            if (e.LeftButton != MouseButtonState.Pressed || page == null
                || (Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }

            DragDrop.DoDragDrop(EditorTree, new[] { page.Id }, DragDropEffects.Move);
        }

        private void TreeDrop(object sender, DragEventArgs e)
        {
            var ids = e.Data.GetData(typeof(string[])) as string[];
            var target = (e.OriginalSource as FrameworkElement)?.DataContext;
            var editor = target as GuiEditorTreeItemViewModel ?? (target as PageTreeItemViewModel)?.Parent;
            if (ids != null && editor != null)
            {
                _editors.DoDragDrop(ids, editor, _core.UndoRedoManager);
            }
        }
    }
}
