using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Sympholight.Annotations;
using Sympholight.Common.Commands;
using log4net;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// Dialog model that applies network settings to the selected controllers and asks its owner,
    /// through CloseRequested, to close the dialog.
    /// </summary>
    public sealed class NetworkConfigurationDialogViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Logger for this class.
        /// </summary>
        private readonly ILog _logger;

        private ICommand _applyCommand;
        private ICommand _cancelCommand;

        /// <summary>
        /// Declare whether class was disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// Fires when CancelCommand was invoked 
        /// or no selected devices support network configuration and user closes message dialog.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Fires when ApplyCommand was invoked.
        /// </summary>
        public event EventHandler ApplyClicked;

        private readonly ControllerNetworkConfigurationViewModel _controllerNetworkConfigurationViewModel;

        /// <summary>
        /// Class contains data to configure network settings.
        /// </summary>
        public NetworkConfigurationDialogViewModel(Dictionary<IManagedDevice, ILiveDevice> selectedControllers, 
            List<string> notConfigurableDevices, bool supportsDhcpConfiguration)
        {
            _logger = LogManager.GetLogger(typeof(NetworkConfigurationDialogViewModel));

            _controllerNetworkConfigurationViewModel = new ControllerNetworkConfigurationViewModel(this, selectedControllers, supportsDhcpConfiguration, _logger);

            // With no selected controllers the configuration part stays in its default visibility.
            if (selectedControllers.Count > 0)
            {
                ControllerNetworkConfigurationViewModel.IsControllerNetworkConfigVisible = true;
            }

            if (notConfigurableDevices.Count > 0)
            {
                string notConfigurableList = string.Concat(Properties.Resources.DialogNetworkParameters_NotConfigurable, Environment.NewLine);
                for (int i = 0; i < notConfigurableDevices.Count; i++)
                {
                    // Builds one bulleted line per device, with no newline after the last one, and
                    // logs the result as an error and shows it to the user.
                    notConfigurableList += "\u00B7 " + notConfigurableDevices[i];
                    if (i < notConfigurableDevices.Count - 1)
                    {
                        notConfigurableList += Environment.NewLine;
                    }
                }
                _logger.Error(notConfigurableList);
                MessageBoxThemed.MessageBox.Show(notConfigurableList);
            }
            // Subscribed after the visibility was set above, so that initial assignment cannot
            // raise CloseRequested during construction.
            ControllerNetworkConfigurationViewModel.PropertyChanged += ControllerNetworkConfigurationViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Dispose instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    ControllerNetworkConfigurationViewModel?.Dispose();
                }
            }
            // Set even when isDisposing is false, so later calls never dispose the child model.
            _isDisposed = true;
        }

        public ICommand ApplyCommand
        {
            get { return _applyCommand ?? (_applyCommand = new RelayCommand(Apply)); }
        }

        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel)); }
        }

        public ControllerNetworkConfigurationViewModel ControllerNetworkConfigurationViewModel
        {
            get { return _controllerNetworkConfigurationViewModel; }
        }

        /// <summary>
        /// Close dialog if there are no devices that support network configulation for live devices.
        /// </summary>
        private void ControllerNetworkConfigurationViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // When the child hides its configuration section, the dialog asks to close because
            // nothing remains to configure.
            if (propertyChangedEventArgs.PropertyName.Equals("IsControllerNetworkConfigVisible"))
            {
                CloseMessageDialog();
            }
        }

        /// <summary>
        /// Close network configuration dialog if message dialog is closed and no devices can be configured.
        /// </summary>
        private void CloseMessageDialog()
        {
            if (!ControllerNetworkConfigurationViewModel.IsControllerNetworkConfigVisible)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Apply new network settings to live and managed device.
        /// </summary>
        private void Apply(object obj)
        {
            // Raised before applying and before success is known, so handlers must not assume the
            // settings were accepted.
            ApplyClicked?.Invoke(this, EventArgs.Empty);

            string message = string.Empty;
            var succeeded = false;
            // If the section is hidden, succeeded stays false and an empty message is logged as an
            // error.
            if (ControllerNetworkConfigurationViewModel.IsControllerNetworkConfigVisible)
            {
                succeeded = ControllerNetworkConfigurationViewModel.Apply(out message);
            }

            if (succeeded)
            {
                // The dialog closes only on success; on failure it stays open and the message is
                // logged.
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _logger.Error(message);
            }          
        }

        /// <summary>
        /// Close network dialog.
        /// </summary>
        private void Cancel(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
