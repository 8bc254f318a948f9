/*
 * Code-behind for a dialog that moves controllers between an available list and the project tree
 * by drag and drop. The drag-enter handlers decide which payload formats show a move effect. The
 * drop handlers read the DragData payload and pass it, with the selected items of the other list,
 * to the DeviceManagerDialogViewModel held in DataContext. Undo and redo checks and executions are
 * forwarded to that same view model. When DataContext holds any other type, every handler does
 * nothing.
 */
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class DeviceManagerDialog : RibbonWindow
    {
        public DeviceManagerDialog()
        {
            InitializeComponent();
        }

        private void OkButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// A move effect is shown when the payload carries an in-show item, or when this element
        /// raised the event and the payload is not a device type. In every other case the effect is
        /// left as WPF set it.
        /// </summary>
        private void HandleAvailableControllerEnter(object sender, DragEventArgs e)
        {
            // Don't accept DeviceType Drag & Drop.
            if (e.Data.GetDataPresent(DragData.InShowItemData) || (sender == e.Source && !e.Data.GetDataPresent(DragData.DeviceTypeData)))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only device type payloads are marked handled; any other drag keeps routing with its
        /// effect unchanged.
        /// </summary>
        private void HandleAvailableControllerEnterOver(object sender, DragEventArgs e)
        {
            // Accept only DeviceType Drag & Drop.
            if (e.Data.GetDataPresent(DragData.DeviceTypeData))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
        }

        /// <summary>
        /// This handler sets the effect but never sets Handled, so the event keeps routing
        /// afterwards.
        /// </summary>
        private void HandleProjectTreeDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DragData.AvailableItemData) || (sender == e.Source))
            {
                e.Effects = DragDropEffects.Move;
            }
        }

        private void HandleAvailableControllerDrop(object sender, DragEventArgs e)
        {
            DeviceManagerDialogViewModel? viewmodel = DataContext as DeviceManagerDialogViewModel;
            DragData? data = e.Data.GetData(DragData.InShowItemData) as DragData;
            if (viewmodel != null && data != null)
            {
                // The project tree's current selection is passed along with the dragged device.
                // The null-forgiving operator relies on the named element existing after
                // InitializeComponent.
                viewmodel.RemoveControllerFromProject(data.AvailableDevice, ControllersInProject!.GetSelectedItems());
                e.Handled = true;
            }
        }

        private void HandleProjectTreeDrop(object sender, DragEventArgs e)
        {
            DeviceManagerDialogViewModel? viewmodel = (DataContext as DeviceManagerDialogViewModel);
            DragData? data = e.Data.GetData(DragData.AvailableItemData) as DragData;
            if (viewmodel != null && data != null)
            {
                // Available-item payloads take priority. The device type branch runs only when
                // there is no available-item data or no matching view model.
                viewmodel.DropAvailableControllerInProject(data.AvailableDevice, AvailableDevices!.GetSelectedItems());
                e.Handled = true;
            }
            else
            {
                // Drag&Drop Template. Should only be called for dummy devices.
                ControllerTypeViewModel? dtgt = e.Data.GetData(DragData.DeviceTypeData) as ControllerTypeViewModel;
                // A payload of any type other than ControllerTypeViewModel reads as null, and the
                // drop is then ignored.
                if (viewmodel != null && dtgt != null)
                {
                    viewmodel.DropDummyControllerInProject(dtgt);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Each undo and redo handler forwards its event arguments unchanged. Without a matching
        /// view model, CanExecute keeps its default of false, so the command stays disabled.
        /// </summary>
        private void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            (this.DataContext as DeviceManagerDialogViewModel)?.HandleUndoCanExecute(e);
        }

        private void UndoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as DeviceManagerDialogViewModel)?.HandleUndoExecuted(e);
        }

        private void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            (this.DataContext as DeviceManagerDialogViewModel)?.HandleRedoCanExecute(e);
        }

        private void RedoExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            (this.DataContext as DeviceManagerDialogViewModel)?.HandleRedoExecuted(e);
        }

        // ReSharper disable once UnusedParameter.Local
        private void ControllerLibrary_Loaded(object sender, RoutedEventArgs e)
        {

        }

        // ReSharper disable once UnusedParameter.Local
        private void AvailableController_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
