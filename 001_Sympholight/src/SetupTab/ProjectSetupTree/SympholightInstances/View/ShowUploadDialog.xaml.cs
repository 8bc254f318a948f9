/*
 * Uploads either the currently loaded show or a chosen show file to one device at a fixed IP and
 * port, using the credentials typed into the dialog. A ShowFileTransferUtil built in the
 * constructor does the transfer. The dialog starts or cancels it and reacts to its started,
 * success, failed, canceled and progress events by locking or unlocking the form and updating the
 * state label and progress bar. For Core S targets, a compatibility check reruns whenever the
 * source choice or the file path changes, and disables the upload button with the reason when the
 * show does not fit.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Torverex.Base.Events;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using log4net;
using SympholightCore.Utils;
using Sympholight.MessageBoxThemed;
using Microsoft.Win32;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// Interaction logic for ShowUploadDialog.xaml
    /// </summary>
    public partial class ShowUploadDialog
    {
        #region Members

        /// <summary>
        /// Used only to lift the mute after a handover.
        /// </summary>
        private readonly IDevicesManager m_DevicesManager;
        private readonly IPAddress m_TargetIp;
        private readonly Int32 m_TargetPort;
        /// <summary>
        /// When false, CheckModeMatching enables upload without any compatibility check.
        /// </summary>
        private readonly Boolean m_IsCoreS;
        /// <summary>
        /// Created and subscribed in the constructor and used by every handler below; it stays null
        /// until then.
        /// </summary>
        private readonly IShowFileTransferUtil m_ShowFileTransferUtil;

        #endregion

        #region cTor

        /// <summary>
        /// C'tor
        /// </summary>
        /// <param name="devicesManager">The device manager</param>
        /// <param name="targetIp">The IP of the target device</param>
        /// <param name="targetPort">The port of the target device</param>
        /// <param name="isCoreS">true if the target device is Core S</param>
        /// <param name="showFileManager">The Show Manager</param>
        /// <param name="mediaManager">The Location of the current Media</param>
        /// <param name="synchronizationTarget">The Target that must be used for InvokeAsync calls</param>
        public ShowUploadDialog(IDevicesManager devicesManager, IPAddress targetIp, Int32 targetPort, Boolean isCoreS,
                                IShowFileManager showFileManager, MediaManager mediaManager,  ISynchronizationTarget synchronizationTarget)

        {
            m_DevicesManager = devicesManager;
            m_TargetIp = targetIp;
            m_TargetPort = targetPort;
            m_IsCoreS = isCoreS;

            // Must run before the text and CheckModeMatching calls below, which read and write
            // named controls.
            InitializeComponent();

            m_ShowFileTransferUtil = new ShowFileTransferUtil(synchronizationTarget, showFileManager, mediaManager);
            m_ShowFileTransferUtil.ShowTransferStarted += this.ShowFileTransferUtil_ShowTransferStarted;
            m_ShowFileTransferUtil.ShowTransferSuccess += this.ShowFileTransferUtil_ShowTransferSuccess;
            m_ShowFileTransferUtil.ShowTransferFailed += this.ShowFileTransferUtil_ShowTransferFailed;
            m_ShowFileTransferUtil.ShowTransferCanceled += this.ShowFileTransferUtil_ShowTransferCanceled;
            m_ShowFileTransferUtil.ProgressChanged += this.ShowFileTransferUtil_ProgressChanged;
            m_ShowFileTransferUtil.ProgressDescriptionChanged += this.ShowFileTransferUtil_ProgressDescriptionChanged;
            // Shows the util's initial description; later changes arrive through
            // ProgressDescriptionChanged.
            this.txtProjectFileUploadMessage.Text = m_ShowFileTransferUtil.ProgressDescription;

            // Sets the upload button's first enabled state for the default source choice.
            CheckModeMatching();
        }

        private void ShowFileTransferUtil_ProgressDescriptionChanged(Object sender, DataEventArgs<String> args)
        {
            // Posts the text update to the window's dispatcher asynchronously instead of writing
            // the control from the raising thread.
            this.Dispatcher?.InvokeAsync(() =>
            {
                this.txtProjectFileUploadMessage.Text = args.Data;
            });
        }

        private void ShowFileTransferUtil_ProgressChanged(Object sender, DataEventArgs<Double> args)
        {
            m_ProjectFileUploadProgressBar.Value = args.Data;
        }

        /// <summary>
        /// Returns the form to its editable ready state, resets progress and re-enables the offline
        /// button.
        /// </summary>
        private void ShowFileTransferUtil_ShowTransferCanceled(Object sender, EventArgs e)
        {
            this.Grid.IsEnabled = true;
            this.m_CancelButton.IsEnabled = true;
            this.m_StateLabel.Content = Properties.Resources.ShowUploadDialog_StateReady;
            this.m_ProjectFileUploadProgressBar.Value = 0;
            this.m_ProjectFileUploadFinishedOffline.IsEnabled = true;
        }

        /// <summary>
        /// Shows the util's message modally first, then restores the same ready state as a cancel.
        /// </summary>
        private void ShowFileTransferUtil_ShowTransferFailed(Object sender, MessageEventAgrs e)
        {
            MessageBoxThemed.MessageBox.Show(this, e.Message, this.Title, MessageBoxButton.OK,
                                          MessageBoxImage.Error);
            this.Grid.IsEnabled = true;
            this.m_CancelButton.IsEnabled = true;
            this.m_StateLabel.Content = Properties.Resources.ShowUploadDialog_StateReady;
            this.m_ProjectFileUploadProgressBar.Value = 0;
            this.m_ProjectFileUploadFinishedOffline.IsEnabled = true;
        }

        /// <summary>
        /// The grid and cancel button stay disabled from the started handler. The main button is
        /// relabelled for handover and made the default so Enter triggers it, and the offline
        /// button is disabled.
        /// </summary>
        private void ShowFileTransferUtil_ShowTransferSuccess(Object sender, EventArgs e)
        {
            this.m_ProjectFileUploadFinishedHandover.Content = Sympholight.Properties.Resources.ClosedShowUploadDialog_HandoverToOnline;
            this.m_CancelButton.IsDefault = false;
            this.m_ProjectFileUploadFinishedHandover.IsDefault = true;
            this.m_StateLabel.Content = Properties.Resources.ShowUploadDialog_StateSuccess;
            this.m_ProjectFileUploadProgressBar.Value = 0;
            this.m_ProjectFileUploadFinishedOffline.IsEnabled = false;
        }

        /// <summary>
        /// Locks input and the cancel button for the transfer; only the canceled and failed
        /// handlers unlock them again.
        /// </summary>
        private void ShowFileTransferUtil_ShowTransferStarted(Object sender, EventArgs e)
        {
            this.Grid.IsEnabled = false;
            this.m_CancelButton.IsEnabled = false;
            this.m_ProjectFileUploadFinishedHandover.Content = Properties.Resources.ShowUploadDialog_StartButton;
            this.m_StateLabel.Content = Properties.Resources.ShowUploadDialog_State;
        }

        #endregion

        #region Cancel

        /// <summary>
        /// Cancels an active upload.
        /// </summary>
        private void Cancel()
        {
            // Calls Cancel only while a transfer is active, so closing an idle window does
            // nothing.
            if (m_ShowFileTransferUtil.IsUploading)
            {
                m_ShowFileTransferUtil.Cancel();
            }
        }

        private void HandleRibbonWindowClosed(Object sender, EventArgs e)
        {
            this.Cancel();
        }

        #endregion

        #region UI Features

        private void HandleClickOnBrowse(Object sender, RoutedEventArgs e)
        {
            // The filter is a format resource filled with the project-file and show-archive
            // extensions.
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                DefaultExt = Properties.Resources.ShowUploadDialog_ProjectFileExt, 
                Filter = String.Format(Properties.Resources.ShowUploadDialog_ProjectFileFilter, Properties.Resources.ShowUploadDialog_ProjectFileExt, Properties.Resources.ShowUploadDialog_ShowArchiveFileExt)
            };
            // A null result, from a dismissed dialog, is treated as false and leaves the path
            // unchanged.
            var result = openFileDialog.ShowDialog() ?? false;
            if (result)
            {
                m_ProjectFileBox.Text = openFileDialog.FileName;
            }
        }

        private void HandleClickOnStart(Object sender, RoutedEventArgs e)
        {
            // Only an explicit true uploads the current show; an unchecked or indeterminate box
            // uploads the file path exactly as typed.
            if (m_UploadCurrentShow.IsChecked == true)
            {
                m_ShowFileTransferUtil.UploadCurrentShow(m_TargetIp, m_TargetPort, this.m_UsernameField.Text, this.m_PasswordField.Password, false);
            }
            else
            {
                m_ShowFileTransferUtil.UploadShowFile(m_TargetIp, m_TargetPort, this.m_UsernameField.Text, this.m_PasswordField.Password, this.m_ProjectFileBox.Text, false);
            }
        }

        #endregion

        #region Check Mode Matching

        /// <summary>
        /// Enabling hides the incompatibility panel. Either way the log text is cleared, so
        /// disabling through this method shows an empty panel.
        /// </summary>
        private void UploadButtonEnabled(Boolean upload)
        {
            this.m_ProjectFileUploadFinishedHandover.IsEnabled = upload;
            this.m_ProjecctIncompatibleLogPanel.Visibility = upload ? Visibility.Collapsed : Visibility.Visible;
            this.m_ProjecctIncompatibleLog.Text = String.Empty;
        }

        /// <summary>
        /// Disables upload and shows the given reason in the panel.
        /// </summary>
        private void AddUploadButtonOffLog(String logMessage)
        {
            this.m_ProjectFileUploadFinishedHandover.IsEnabled = false;
            this.m_ProjecctIncompatibleLogPanel.Visibility = Visibility.Visible;
            this.m_ProjecctIncompatibleLog.Text = logMessage;
        }

        private void CheckModeMatching()
        {
            // Returns early while the util is not yet created, i.e. for any call made before the
            // constructor assigns it.
            if (m_ShowFileTransferUtil == null)
            {
                return;
            }

            // Only Core S targets are checked; other targets can always upload.
            if (!m_IsCoreS)
            {
                UploadButtonEnabled(true);
                return;
            }

            // The check follows the current source choice.
            if (this.m_UploadCurrentShow.IsChecked == true)
            {
                if (m_ShowFileTransferUtil.IsCurrentShowCoreSCompatible(out var reason))
                {
                    UploadButtonEnabled(true);
                }
                else
                {
                    AddUploadButtonOffLog(reason);
                }
            }
            else
            {
                // Uses the raw text box content, so the check reruns on every edit through
                // SelectedProjectFileChanged.
                if (m_ShowFileTransferUtil.IsShowFileCoreSCompatible(m_ProjectFileBox.Text, out var reason))
                {
                    UploadButtonEnabled(true);
                }
                else
                {
                    AddUploadButtonOffLog(reason);
                }
            }
        }

        #endregion

        private void HandleClickOnCancel(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HandleHandoverAndClose(Object sender, RoutedEventArgs e)
        {
            // Starts an upload through the same path as the start button, then clears the devices
            // manager's mute if set, then closes.
            HandleClickOnStart(sender, e);

            if (m_DevicesManager.IsMuted)
            {
                m_DevicesManager.SetMuted(false);
            }

            this.Close();
        }

        private void SelectedProjectFileChanged(Object sender, TextChangedEventArgs e)
        {
            CheckModeMatching();
        }

        private void HandleUploadCurrentShowCheckBoxStateChanged(Object sender, RoutedEventArgs e)
        {
            // The file box and the browse button are enabled only when the box is explicitly
            // unchecked; an indeterminate state keeps both disabled.
            m_ProjectFileBox.IsEnabled = m_UploadCurrentShow.IsChecked == false;
            m_ProjectFileBrowseButton.IsEnabled = m_UploadCurrentShow.IsChecked == false;

            CheckModeMatching();
        }
    }
}
