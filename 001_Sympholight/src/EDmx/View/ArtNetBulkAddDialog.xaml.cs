/*
 * Code-behind for a dialog that adds ArtNet universes in bulk. It builds its view model from the
 * universe repository and system model resolved through IoC, plus the universes view model handed
 * in by the caller, and Cancel closes the window.
 */
using Torverex.Base;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Sympholight.EDmx;
using Sympholight.EDmx.ViewModel;

namespace Sympholight.EDmx.View
{
    /// <summary>
    /// Interaction logic for ArtNetBulkAddDialog.xaml
    /// </summary>
    public partial class ArtNetBulkAddDialog
    {
        public ArtNetBulkAddDialog(ArtNetUniversesViewModel artNetUniversesViewModel)
        {
            InitializeComponent();

            DataContext = new ArtNetBulkAddDialogViewModel(IoC.Get<ArtNetUniverseRepositorySympholight>(), IoC.Get<ISystemModel>(),
                artNetUniversesViewModel);
        }
        /// <summary>
        /// Cancel only closes the window; this handler does not revert anything in the view model.
        /// </summary>
        private void OnCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
