/*
 * Code-behind for a view that hands the typed password to its view model. When the control loads,
 * it takes its view model from DataContext, reaches the owning dialog view model through Owner and
 * subscribes to its ApplyClicked event. Each Apply click then copies the PasswordBox contents into
 * the view model's Password. Dispose detaches that handler and drops both references.
 */
using System;
using System.Windows.Controls;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// Interaction logic for SympholightNetworkConfiguration.xaml
    /// </summary>
    public partial class SympholightNetworkConfiguration : UserControl, IDisposable
    {
        /// <summary>
        /// Guards Dispose so the unsubscribe and reset run at most once.
        /// </summary>
        private bool _isDisposed;
        private SympholightNetworkConfigurationViewModel? _view_model;
        private NetworkConfigurationDialogViewModel? _dialog_view_model;

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SympholightNetworkConfiguration"/> class.
        /// </summary>
        public SympholightNetworkConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="isDisposing">If true, dispose managed resources and unregister any event handlers. Otherwise, only dispose unmanaged resources.</param>
        protected virtual void Dispose(Boolean isDisposing)
        {
            if (_isDisposed == false)
            {
                if (isDisposing == true)
                {
                    // Null when Loaded never ran or DataContext was not the expected view model,
                    // so there is no handler to remove.
                    if (_dialog_view_model != null)
                    {
                        _dialog_view_model.ApplyClicked -= HandleApplyClicked;
                    }

                    _view_model = null;
                    _dialog_view_model = null;
                }

                _isDisposed = true;
            }
        }


        /// <summary>
        /// The dialog raises ApplyClicked before calling Apply on the network configuration view
        /// model, so the password is stored in time to be applied.
        /// </summary>
        private void HandleApplyClicked(Object? sender, EventArgs eventArgs)
        {
            if (_view_model != null)
            {
                _view_model.Password = PasswordBox.Password;
            }
        }

        private void HandleLoaded(Object sender, System.Windows.RoutedEventArgs e)
        {
            // Yields null if DataContext is any other type, and then nothing is subscribed.
            _view_model = DataContext as SympholightNetworkConfigurationViewModel;

            if (_view_model != null)
            {
                _dialog_view_model = _view_model.Owner;
                _dialog_view_model.ApplyClicked += HandleApplyClicked;
            }
        }
    }
}
