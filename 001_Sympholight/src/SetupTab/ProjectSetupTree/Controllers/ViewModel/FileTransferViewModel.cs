using System;
using System.Windows.Input;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Enet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.EventArgs;
using Sympholight.Common;
using Sympholight.Common.Commands;
using Sympholight.Properties;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// The view model monitoring file transfers to a device.
    /// </summary>
    public partial class FileTransferViewModel : NotifyChangeBase
    {
        #region Members

        /// <summary>
        /// Observes file transfer state.
        /// </summary>
        private IManagedENetInterface _observedDevice;

        /// <summary>
        /// True if calling <see cref="Activate"/>.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// <see cref="IsFileTransferVisible"/>.
        /// </summary>
        private bool _isFileTransferVisible;

        /// <summary>
        /// <see cref="FileTransferDisplayName"/>.
        /// </summary>
        private string _fileTransferDisplayName;

        /// <summary>
        /// <see cref="FileTransferProgress"/>.
        /// </summary>
        private long _fileTransferProgress;

        /// <summary>
        /// <see cref="FileTransferMaximum"/>.
        /// </summary>
        private long _fileTransferMaximum;

        /// <summary>
        /// <see cref="FileTransferSpeed"/>.
        /// </summary>
        private string _fileTransferSpeed;

        /// <summary>
        /// Backing field for <see cref="CancelCmd"/>.
        /// </summary>
        private readonly ICommand _cancelCmd;

        #endregion

        #region Constructors

        /// <summary>
        /// A null dispatcher wrapper is passed on to the base class unchanged, and every UI update
        /// in this class goes through DispatcherWrapper.
        /// </summary>
        public FileTransferViewModel(IDispatcherWrapper dispatcherWrapper = null)
            : base(dispatcherWrapper)
        {
            // CanCancelFileTransfer follows _observedDevice, so the Cancel command is enabled only
            // between Activate and Deaktivate.
            _cancelCmd = new RelayCommand(CancelFileTransfer, CanCancelFileTransfer);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if file transport progress indicator should be shown.
        /// </summary>
        public bool IsFileTransferVisible
        {
            get => _isFileTransferVisible;
            private set => this.SetPropertyAsync(ref _isFileTransferVisible, value);
        }

        /// <summary>
        /// File name of most outstanding file transfer.
        /// </summary>
        public string FileTransferDisplayName
        {
            get { return _fileTransferDisplayName; }
            private set
            {
                SetPropertyAsync(ref _fileTransferDisplayName, value);
            }
        }

        /// <summary>
        /// Number of bytes transferred yet.
        /// </summary>
        public long FileTransferProgress
        {
            get { return _fileTransferProgress; }
            private set
            {
                SetPropertyAsync(ref _fileTransferProgress, value);
            }
        }

        /// <summary>
        /// The expected number of bytes to transfer.
        /// </summary>
        public long FileTransferMaximum
        {
            get { return _fileTransferMaximum; }
            private set
            {
                SetPropertyAsync(ref _fileTransferMaximum, value);
            }
        }

        /// <summary>
        /// File transport speed.
        /// </summary>
        public string FileTransferSpeed
        {
            get { return _fileTransferSpeed; }
            private set
            {
                SetPropertyAsync(ref _fileTransferSpeed, value);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates progress bar if files are transferred to device.
        /// </summary>
        public void UpdateVisualisation()
        {
            // Runs the string overload of CleanUpAfterFiletransfer with no message text, resetting
            // the name, byte counts and speed on the dispatcher thread.
            DispatcherWrapper.InvokeAsync(() => CleanUpAfterFiletransfer(string.Empty));
        }

        /// <summary>
        /// Deaktivate monitoring of file transfer.
        /// </summary>
        public void Deaktivate()
        {
            // Does nothing unless the instance is active with a device, so repeated calls are
            // harmless and never unsubscribe twice.
            if (_isActive && _observedDevice != null)
            {
                // IsFileTransferVisible is never set to true in this class, so this assignment
                // only keeps the flag false.
                _isActive = false;
                // Clear GUI and device
                IsFileTransferVisible = false;


                // Unsubscribe
                _observedDevice.FileTransferChanged -= FileTransferChanged;
                _observedDevice.FileTransferStateChanged -= FileTransferStateChanged;
                _observedDevice.FileTransferStatisticsChanged -= FileTransferStatisticsChanged;

                // Clearing the device also disables the Cancel command through
                // CanCancelFileTransfer.
                _observedDevice = null;
            }
        }

        /// <summary>
        /// Activate monitoring of file transfer.
        /// </summary>
        public void Activate(IManagedENetInterface liveDevice)
        {
            // The _isActive guard stops a second Activate from adding the handlers again; to watch
            // another device, call Deaktivate first.
            if (!_isActive && liveDevice != null)
            {
                _observedDevice = liveDevice;

                // Subscribe
                _observedDevice.FileTransferChanged += FileTransferChanged;
                _observedDevice.FileTransferStateChanged += FileTransferStateChanged;
                _observedDevice.FileTransferStatisticsChanged += FileTransferStatisticsChanged;

                // Remember that this instance is active
                _isActive = true;
            }
        }

        /// <summary>
        /// Event is fired with current statistics during the time where a file transfer takes place.
        /// Also called when there are no files to transfer.
        /// </summary>
        private void FileTransferStatisticsChanged(object sender, ENetFileTransferStatisticsEventArgs e)
        {
            // The event can come from a non-UI thread, so the update is marshalled before any
            // bound property changes; e is captured by the lambda and read later.
            DispatcherWrapper.InvokeAsync(() => UpdateStatistics(e));
        }

        /// <summary>
        /// Shows the current file transfer statistics.
        /// </summary>
        private void UpdateStatistics(ENetFileTransferStatisticsEventArgs args)
        {
            if (args != null)
            {
                ENetFileTransferState transferState = args.CurrentState;
                // These three waiting phases show only a message and clear the byte counts, the
                // same result as the matching cases in FileTransferStateChanged.
                if (transferState == ENetFileTransferState.FileTransferWaiting)
                {
                    CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferInitialWait);
                }
                else if (transferState == ENetFileTransferState.FileTransferSetRunlevel)
                {
                    CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferSetRunlevel);
                }
                else if (transferState == ENetFileTransferState.FileTransferDelayUploadStart)
                {
                    CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferUploadStart);
                }
                else
                {
                    // File name of most outstanding file transfer.
                    FileTransferDisplayName = args.DisplayName;

                    // Number of bytes transferred yet.
                    FileTransferProgress = args.BytesTransferred;

                    // The expected number of bytes to transfer.
                    FileTransferMaximum = args.BytesTotal;

                    // File transport speed.
                    int bytesPerSecond = 0;
                    double seconds = args.TotalTransferTime.TotalSeconds;
                    // Under half a second of transfer time the speed stays 0, so one early sample
                    // cannot produce a huge rate.
                    if (seconds > 0.5)
                    {
                        // Example: 3,000,000 bytes in 2.0 s gives 1,500,000 B/s.
                        bytesPerSecond = (int)Math.Round(args.BytesTransferred / seconds);
                    }
                    // Above 1 MiB/s the value is shown in the megabyte format, using whole-MiB
                    // integer division: 1,500,000 / 1,048,576 = 1. Otherwise the value in whole
                    // KiB per second is passed to the kilobyte format.
                    FileTransferSpeed = (bytesPerSecond > 1024 * 1024)
                        ? string.Format(Resources.ProjectSetupControllers_FileTransferSpeedInMegaBytes, (bytesPerSecond / (1024 * 1024)))
                        : string.Format(Resources.ProjectSetupControllers_FileTransferSpeedInKiloBytes, (bytesPerSecond / 1024));
                }
            }
            else
            {
                // File name of most outstanding file transfer.
                FileTransferDisplayName = string.Empty;

                // Number of bytes transferred yet.
                FileTransferProgress = 0;

                // The expected number of bytes to transfer.
                FileTransferMaximum = 0;

                // File transport speed.
                FileTransferSpeed = Resources.ProjectSetupControllers_FileTransferZeroSpeed;
            }
        }

        /// <summary>
        /// State of file transfers changed. Event is not fired if one file is completed
        /// and the next file transmission started.
        /// </summary>
        private void FileTransferChanged(object sender, ValueEventArgs<object> e)
        {
            // Any change in the set of transfers clears the progress display; fresh figures arrive
            // with the next statistics event.
            UpdateVisualisation();
        }

        /// <summary>
        /// Set filename and update visibility
        /// </summary>
        /// <param name="info"></param>
        private void CleanUpAfterFiletransfer(string info)
        {
            // File name of most outstanding file transfer.
            FileTransferDisplayName = info;

            // Number of bytes transferred yet.
            FileTransferProgress = 0;

            // The expected number of bytes to transfer.
            FileTransferMaximum = 0;

            // File transport speed.
            FileTransferSpeed = string.Empty;
        }

        /// <summary>
        /// Changing between upload phase and processing phase.
        /// </summary>
        private void FileTransferStateChanged(object sender, ENetFileTransferStateEventArgs e)
        {
            // States not listed here leave the display unchanged; statistics events update the
            // running transfer.
            ENetFileTransferState state = e.CurrentState;
            switch (state)
            {
                case ENetFileTransferState.FileTransferWaiting:
                    DispatcherWrapper.InvokeAsync(OnFileTransferWaiting);
                    break;
                case ENetFileTransferState.FileTransferSetRunlevel:
                    DispatcherWrapper.InvokeAsync(OnFileTransferSetRunlevel);
                    break;
                case ENetFileTransferState.FileTransferDelayUploadStart:
                    DispatcherWrapper.InvokeAsync(OnFileTransferUploadStart);
                    break;
            }
        }

        #region Command

        /// <summary>
        /// Cancels any ongoing transfers to the device.
        /// </summary>
        public ICommand CancelCmd
        {
            get { return _cancelCmd; }
        }

        /// <summary>
        /// Cancels any ongoing transfers to the device.
        /// </summary>
        private void CancelFileTransfer(object obj)
        {
            // Cancelling when nothing is observed does nothing, which matches
            // CanCancelFileTransfer.
            if (_observedDevice != null)
                _observedDevice.CancelFileTransfers();
        }

        private bool CanCancelFileTransfer(object obj)
        {
            return _observedDevice != null;
        }

        #endregion

        #region Private dispatcher

        private void OnFileTransferWaiting()
        {
            CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferInitialWait);
        }

        private void OnFileTransferSetRunlevel()
        {
            CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferSetRunlevel);
        }

        private void OnFileTransferUploadStart()
        {
            CleanUpAfterFiletransfer(Resources.ProjectSetupControllers_FileTransferUploadStart);
        }

        #endregion

        #endregion
    }
}
