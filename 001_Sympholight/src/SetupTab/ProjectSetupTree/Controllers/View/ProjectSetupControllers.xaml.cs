/*
 * User control listing the controllers in the project. It creates its tree view model with a null
 * argument and sets it as DataContext before the XAML loads. Opening the device manager refreshes
 * the tree's available devices and shows DeviceManagerDialog modally over the main window, using a
 * new dialog view model built on the tree. After the dialog closes, that view model's lists are
 * cleared and the tree is activated.
 */
using System.Windows;
using System.Windows.Controls;
using Torverex.Sympholight.EDmx;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class ProjectSetupControllers : UserControl
    {
        #region private members

        private readonly ControllersInProjectTreeVm viewModelTree;

        #endregion
        public ProjectSetupControllers()
        {
            viewModelTree = new ControllersInProjectTreeVm(null);
            DataContext = viewModelTree;
            InitializeComponent();
        }

        // ReSharper disable once UnusedParameter.Local
        private void OpenDeviceManagerDlg(object sender, RoutedEventArgs e)
        {
            viewModelTree.RefreshAvailableEenDevices();
            DeviceManagerDialogViewModel devMgrVm = new DeviceManagerDialogViewModel(viewModelTree);
            DeviceManagerDialog deviceManagerWindow = new DeviceManagerDialog()
            {
                DataContext = devMgrVm,
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // ShowDialog blocks until the dialog closes, so the clearing and activation below run
            // only once the user has finished.
            deviceManagerWindow.ShowDialog();
            devMgrVm.ClearLists();
            viewModelTree.Activate();
        }

        // ReSharper disable once UnusedParameter.Local
        private void ControllersInProjectTree_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
