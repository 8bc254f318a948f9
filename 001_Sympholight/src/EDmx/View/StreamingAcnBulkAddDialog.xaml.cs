/*
 * Code-behind for a dialog that adds Streaming ACN universes in bulk. Its view model gets the sACN
 * universe repository and system model from IoC, plus the caller's universes view model, and
 * Cancel closes the dialog.
 */
using Torverex.Base;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Sympholight.EDmx;
using Sympholight.EDmx.ViewModel;

namespace Sympholight.EDmx.View
{
    /// <summary>
    /// Interaction logic for StreamingAcnBulkAddDialog.xaml
    /// </summary>
    public partial class StreamingAcnBulkAddDialog
    {
        public StreamingAcnBulkAddDialog(StreamingAcnUniversesViewModel streamingAcnUniversesViewModel)
        {
            InitializeComponent();

            DataContext = new StreamingAcnBulkAddDialogViewModel(IoC.Get<StreamingAcnUniverseRepositorySympholight>(), IoC.Get<ISystemModel>(),
                streamingAcnUniversesViewModel);
        }

        /// <summary>
        /// Closes the dialog without touching the view model; any change the view model has already
        /// saved stays in place.
        /// </summary>
        private void OnCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
