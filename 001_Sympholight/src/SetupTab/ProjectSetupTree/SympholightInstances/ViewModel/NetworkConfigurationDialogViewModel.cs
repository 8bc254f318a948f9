using Sympholight.Annotations;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    /// <summary>
    /// Dialog View Model for Configure Enet Elements Dialog
    /// </summary>
    public sealed class NetworkConfigurationDialogViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// ApplyCommand
        /// </summary>
        private ICommand _applyCommand;

        /// <summary>
        /// CancelCommand
        /// </summary>
        private ICommand _cancelCommand;

        /// <summary>
        /// Whether or not this object has been disposed
        /// </summary>
        private Boolean _isDisposed;

        /// <summary>
        /// The view model
        /// </summary>
        private readonly SympholightNetworkConfigurationViewModel _sympholightNetworkConfigurationViewModel;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(nameof(NetworkConfigurationDialogViewModel));

        /// <summary>
        /// Close Requested
        /// </summary>
        public event EventHandler? CloseRequested;

        /// <summary>
        /// Apply clicked
        /// </summary>
        public event EventHandler? ApplyClicked;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="selectedSympholights"></param>
        /// <param name="supportsSecondPort"></param>
        public NetworkConfigurationDialogViewModel(Dictionary<ILiveENet2InterfaceSympholight, ILiveDevice?> selectedSympholights,
            Boolean supportsSecondPort)
        {
            // The wrapped view model gets this instance as its owner. The view later reads that
            // owner to subscribe to ApplyClicked.
            _sympholightNetworkConfigurationViewModel = new SympholightNetworkConfigurationViewModel(this, selectedSympholights,
                supportsSecondPort, _logger);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the wrapped network configuration view model
        /// </summary>
        /// <param name="isDisposing"></param>
        public void Dispose(Boolean isDisposing)
        {
            // Repeated calls leave the wrapped view model alone, because only the first call
            // disposes it.
            if (_isDisposed == false)
            {
                if (isDisposing == true)
                {
                    SympholightNetworkConfigurationViewModel?.Dispose();
                }
            }
            _isDisposed = true;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// ApplyCommand
        /// </summary>
        public ICommand ApplyCommand => _applyCommand ?? (_applyCommand = new RelayCommand(ExecuteApplyCmd));

        /// <summary>
        /// CancelCommand
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(ExecuteCancelCmd));

        /// <summary>
        /// Combined View Model for network and time configuration
        /// </summary>
        public SympholightNetworkConfigurationViewModel SympholightNetworkConfigurationViewModel => _sympholightNetworkConfigurationViewModel;

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name!));
        }

        private void ExecuteApplyCmd(Object obj)
        {
            // ApplyClicked must be raised before Apply runs, because the view's handler copies the
            // password into the configuration view model. If the order is swapped, Apply sees the
            // previous password.
            ApplyClicked?.Invoke(this, EventArgs.Empty);

            // apply network configuration
            var error_string = string.Empty;
            var success = SympholightNetworkConfigurationViewModel.Apply(out var error_detail);
            if (success == true)
            {
                // The dialog closes only on success. On failure it stays open and the error is
                // logged.
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // This branch only runs when success is false, so the result is a newline followed
                // by the error detail. The conditional inside the string always takes its first
                // arm here.
                error_string = $"{error_string}{(success == false ? Environment.NewLine + error_detail : String.Empty)}";
                _logger.Error(error_string);
            }
        }

        private void ExecuteCancelCmd(Object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
