using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneTree
{
    /// <summary>
    /// The scene tree in the Content tab's library tool window: the layouts, their groups that hold
    /// scenes, and the scenes. A picked scene opens in the scene editor (a picked group is handed
    /// to it); the buttons create a scene for the picked row's group and delete the picked scenes
    /// (also Delete); F2 or the rename command (Ctrl+R) renames the picked scene in place, Left and Right fold and unfold a row; a picked
    /// scene is dragged to the timeline.
    /// </summary>
    public partial class TreeListBox : UserControl
    {
        private SceneTreeData _sceneTreeData;
        private Point _dragStart;

        public TreeListBox()
        {
            InitializeComponent();
        }

        /// <summary>The tree's data; the rows shown are its <see cref="SceneTreeDataProvider"/>, set as the data context.</summary>
        internal SceneTreeData SceneTreeData
        {
            get => _sceneTreeData;
            set => _sceneTreeData = value;
        }

        internal SceneModelManager SceneEditor { get; set; }

        internal SympholightCore.Arrangement.SceneModel SceneModel { get; set; }

        private LayoutTreeItemVM SelectedElement => m_ListBox.SelectedItem as LayoutTreeItemVM;

        private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ListBox.SelectedItems.Count == 1)
            {
                _sceneTreeData?.Select(SelectedElement);
            }
        }

        private void ListBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(m_ListBox);
        }

        /// <summary>
        /// One picked scene is dragged (not from the rename box) to the timeline, whose drop takes a scene.
        /// </summary>
        private void ListBoxPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var distance = e.GetPosition(m_ListBox) - _dragStart;

            if (e.LeftButton == MouseButtonState.Pressed && !(e.OriginalSource is TextBox) && m_ListBox.SelectedItems.Count == 1 && SelectedElement is SceneVM scene &&
                (System.Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                 System.Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                DragDrop.DoDragDrop(m_ListBox, new DataObject(typeof(SympholightCore.Arrangement.Scene), scene.Scene), DragDropEffects.Copy);
            }
        }

        private void CreateSceneExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _sceneTreeData?.CreateScene(SelectedElement);
        }

        /// <summary>
        /// Opens the picked row's name for editing, as F2 does.
        /// </summary>
        private void RenameSceneExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            LayoutTreeItemVM element = SelectedElement;
            if (element != null && !element.EditMe)
            {
                element.EditMe = element.IsEditable;
            }
        }

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _sceneTreeData != null && m_ListBox.SelectedItems.OfType<SceneVM>().Any();
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _sceneTreeData.RemoveScenes(m_ListBox.SelectedItems.OfType<LayoutTreeItemVM>().ToList());
        }

        private void ListBoxKeyDown(object sender, KeyEventArgs e)
        {
            LayoutTreeItemVM element = SelectedElement;
            if (element == null || element.EditMe)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.F2:
                    element.EditMe = element.IsEditable;
                    break;
                case Key.Left:
                case Key.Right:
                    element.IsExpanded = e.Key == Key.Right;
                    break;
                default:
                    return;
            }

            e.Handled = true;
        }

        private void BoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && (e.OriginalSource as FrameworkElement)?.DataContext is LayoutTreeItemVM element)
            {
                // Return writes the name and ends the rename.
                (sender as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                element.EditMe = false;
                e.Handled = true;
            }
        }

        private void BoxLostFocus(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.DataContext is LayoutTreeItemVM element)
            {
                element.EditMe = false;
            }
        }
    }
}
