using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using A;
using Microsoft.Win32;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Content;
using Sympholight.MediaLibrary.BaseViewModel;
using Sympholight.MediaLibrary.ViewModel;

namespace Sympholight.MediaLibrary
{
    /// <summary>
    /// The media library list in the Content tab's library tool window: the library's folders and
    /// media; media are added from files, folders made, items deleted, folders expanded and media
    /// opened; a dragged medium carries its file and id, which the timeline's drop places.
    /// </summary>
    public partial class MediaLibraryListBoxControl : UserControl
    {
        private MediaLibraryLBViewModel _viewModel;
        private Point _dragStart;

        public MediaLibraryListBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The library the list shows; the main window hands it on.
        /// </summary>
        public MediaManager MediaManager
        {
            set
            {
                _viewModel = new MediaLibraryLBViewModel(value);
                List.ItemsSource = _viewModel.Rows;
                value.LibraryChanged += HandleLibraryChanged;
                _viewModel.Refill();
            }
        }

        private IEnumerable<MediaLibraryRowViewModel> SelectedRows => List.SelectedItems.Cast<MediaLibraryRowViewModel>();

        private void HandleLibraryChanged(object sender, ValueEventArgs<IMediaLibraryItemInternal> e)
        {
            Dispatcher.BeginInvoke(new Action(_viewModel.Refill));
        }

        private void AddMediaClick(object sender, RoutedEventArgs e)
        {
            var extensions = string.Join(";", Enum.GetNames(typeof(ImageProductExtensionType)).Concat(Enum.GetNames(typeof(VideoProductExtensionType))).Select(it => "*." + it.ToLowerInvariant()));
            var dialog = new OpenFileDialog { Filter = extensions + "|" + extensions, Multiselect = true };

            if (_viewModel != null && dialog.ShowDialog() == true)
            {
                _viewModel.AddMedia(dialog.FileNames, List.SelectedItem as MediaLibraryRowViewModel);
            }
        }

        private void AddNewFolderClick(object sender, RoutedEventArgs e)
        {
            _viewModel?.AddFolder("New Folder", List.SelectedItem as MediaLibraryRowViewModel);
        }

        private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = List.SelectedItems.Count > 0;
        }

        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _viewModel.Remove(SelectedRows);
        }

        private void ExpandClick(object sender, RoutedEventArgs e)
        {
            if (List.SelectedItem is MediaLibraryRowViewModel row && row.Type == ListElementType.Folder)
            {
                _viewModel.ToggleExpanded(row);
            }
        }

        private void OpenMediaClick(object sender, RoutedEventArgs e)
        {
            if (List.SelectedItem is MediaLibraryRowViewModel row && _viewModel.GetItem(row, out var filePath) != null && filePath != null)
            {
                Process.Start(filePath);
            }
        }

        private void ListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStart = e.GetPosition(List);
        }

        private void ListPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var distance = e.GetPosition(List) - _dragStart;

            if (e.LeftButton == MouseButtonState.Pressed && List.SelectedItem is MediaLibraryRowViewModel row && row.Type != ListElementType.Folder &&
                (Math.Abs(distance.X) > SystemParameters.MinimumHorizontalDragDistance ||
                 Math.Abs(distance.Y) > SystemParameters.MinimumVerticalDragDistance) &&
                _viewModel.GetItem(row, out var filePath) != null)
            {
                DragDrop.DoDragDrop(List, new DataObject(DataFormats.FileDrop, new List<string> { filePath, row.ID }), DragDropEffects.Copy);
            }
        }
    }
}
