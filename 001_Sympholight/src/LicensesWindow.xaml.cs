using System.IO;
using System.Windows;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for LicensesWindow.xaml.
    /// </summary>
    public partial class LicensesWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensesWindow"/> class.
        /// </summary>
        public LicensesWindow()
        {
            InitializeComponent();

            // The agreement is loaded once the window has loaded rather than in the constructor.
            Loaded += LicencingEula_OnLoaded;
        }

        /// <summary>
        /// Handles the Click Event on the Close button.
        /// </summary>
        /// <param name="sender">The button that initiated the click event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void HandleCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void LicencingEula_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The stream is read-only over the embedded resource bytes and is disposed once the
            // text has been loaded.
            using (var stream = new MemoryStream(SympholightCore.Properties.Resources.EULA, false))
            {
                // Loads into the current selection, which in the empty box covers the whole
                // document.
                LicencingEulaBox.Selection.Load(stream, System.Windows.DataFormats.Rtf);
            }
        }
    }
}
