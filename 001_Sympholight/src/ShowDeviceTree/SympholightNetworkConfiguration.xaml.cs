/*
 * A user control that, after loading, takes its network configuration view model from the data
 * context and listens for the owning dialog's Apply click. On that click it copies the password
 * box contents into the view model. Dispose detaches the listener and drops both references.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.ShowDeviceTree
{
    /// <summary>
    ///     Interaction logic for SympholightNetworkConfiguration.xaml
    /// </summary>
    public
    partial class SympholightNetworkConfiguration : UserControl, IDisposable
    {
        //private data members
        private bool isDisposed;
        /// <summary>
        /// Both references are set only in HandleLoaded, and stay null if the data context is not a
        /// SympholightNetworkConfigurationViewModel.
        /// </summary>
        private SympholightNetworkConfigurationViewModel viewModel;
        private NetworkConfigurationDialogViewModel dialogViewModel;

        public
        SympholightNetworkConfiguration ()
        {
            InitializeComponent ();
        }

        #region IDisposable Implimentation

        public
        void Dispose ()
        {
            Dispose (true);
        }

        protected
        virtual void Dispose (bool isDisposing)
        {
            if (isDisposed)
            {
                //dispose alerady called
                return;
            }

            if (isDisposing)
            {
                //do our work if being disposed by user
                if (dialogViewModel != null)
                {
                    // Detaching the handler stops the dialog view model from calling into a
                    // disposed control.
                    dialogViewModel.ApplyClicked -= HandleApplyClicked;
                }
                viewModel = null;
                dialogViewModel = null;
            }

            isDisposed = true;
        }

        #endregion

        private
        void HandleApplyClicked (object sender, EventArgs eventArgs)
        {
            // Without a loaded view model there is nowhere to store the password, so the click is
            // ignored.
            if (viewModel != null)
            {
                //set password
                viewModel.Password = PasswordInput.Password;
            }
        }

        private
        void HandleLoaded (object sender, RoutedEventArgs e)
        {
            //get a hold of viewmodel and dialog viewmodel for use later
            viewModel = DataContext as SympholightNetworkConfigurationViewModel;
            if (viewModel != null)
            {
                dialogViewModel = viewModel.Owner;
                dialogViewModel.ApplyClicked += HandleApplyClicked;
            }
        }
    }
}
