/*
 * Lets the user pick an update bundle and queue it on every device passed to the constructor. A
 * .bin file goes out as a firmware upload read from one open stream. Any other extension is read
 * whole into memory and sent as a file upload, tagged with the version text, the chosen runlevel
 * and the clear-file-system flag. The handlers only enqueue work on each device interface. The
 * window closes once every device has the job, or stays open after the first device that refuses a
 * firmware upload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Sympholight;
using Microsoft.Win32;
using log4net;
using SympholightCore.Utils;
using Sympholight.MessageBoxThemed;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// Interaction logic for FileUploadWindow.xaml
    /// </summary>
    public partial class FileUploadWindow
    {
        /// <summary>
        /// Devices that receive the upload, in list order. With an empty list, a valid path only
        /// closes the window, though the .bdn path still checks the version and reads the file.
        /// </summary>
        private readonly IList<IManagedENetInterface> m_TargetDevices;

        public FileUploadWindow(IList<IManagedENetInterface> targetDevices)
        {
            m_TargetDevices = targetDevices;
            InitializeComponent();

            // Lists every ENetRunlevel value and preselects Operational, so SelectedValue is
            // normally non-null when the .bdn branch reads it.
            this.cbRunlevel.ItemsSource = Enum.GetValues(typeof (ENetRunlevel));
            this.cbRunlevel.SelectedItem = ENetRunlevel.Operational;

            // Default version sent with .bdn uploads; the upload handler rejects it only if the
            // user clears it to empty.
            this.tbUploadVersion.Text = "1.0.0.0";
        }

        private void HandleSourceFileBrowseButtonClick(Object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog {Filter = @"Update Bundles (*.bin, *.bdn)|*.bin;*.bdn"};

            if (fileDialog.ShowDialog() == true)
            {
                // The path lands in an editable text box, so the upload handler checks it again
                // instead of trusting this dialog's result.
                this.SourceFilePath.Text = fileDialog.FileName;
            }
        }

        private void HandleUploadButtonClick(Object sender, RoutedEventArgs e)
        {
            // A typed path, or a file removed after browsing, is caught here before any device is
            // touched.
            if (String.IsNullOrEmpty(this.SourceFilePath.Text) || !System.IO.File.Exists(this.SourceFilePath.Text))
            {
                MessageBoxThemed.MessageBox.Show(this, Sympholight.Properties.Resources.FileUploadWindow_SourceFileRequired,
                    Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Extension includes the dot and is lower-cased, so "FW.BIN" takes the firmware
            // branch; every other extension, not only .bdn, goes to the file-upload branch.
            var sourceFile = new System.IO.FileInfo(this.SourceFilePath.Text);
            //Firmware upload
            if (sourceFile.Extension.ToLowerInvariant() == ".bin")
            {
                // One stream is opened, and the same instance is handed to each device in turn.
                using (System.IO.Stream inputFileStream = sourceFile.OpenRead())
                {
                    for (int deviceIndex = 0; deviceIndex < m_TargetDevices.Count; deviceIndex++)
                    {
                        // A false result shows the warning and returns without closing, so devices
                        // earlier in the list keep their queued firmware job and later ones get
                        // none.
                        if (!m_TargetDevices[deviceIndex].EnqueueFirmwareUpload(null,
                            "Firmware",//The description of the firmware image for the update.
                            this.cbClearFileSystem.IsChecked.GetValueOrDefault(),
                            inputFileStream))
                        {
                            //The update could not be uploaded -> report error and leave dialog
                            MessageBoxThemed.MessageBox.Show(this, Sympholight.Properties.Resources.FileUploadWindow_ErrorHardwareUpdateFirstDeviceUpToDateOrNotReachable,
                                Sympholight.Properties.Resources.ProjectSetupControllers_Err, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                }
            }
            else //Assume .bdn file
            {
                // A version is required only for file uploads; the firmware branch never reads it.
                if (String.IsNullOrEmpty(this.tbUploadVersion.Text))
                {
                    MessageBoxThemed.MessageBox.Show(this, Sympholight.Properties.Resources.FileUploadWindow_RequiredVersion,
                        this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Stays null when nothing is selected and then becomes ENetRunlevel.Unknown in the
                // call below.
                ENetRunlevel? runlevel = null;
                if (this.cbRunlevel.SelectedValue != null)
                {
                    runlevel = (ENetRunlevel)this.cbRunlevel.SelectedValue;
                }

                // The bytes are read once and the same array goes to every device; this branch
                // closes the window whatever EnqueueFileUpload returns.
                Byte[] file = System.IO.File.ReadAllBytes(this.SourceFilePath.Text);
                var fileName = sourceFile.Name;
                for (var deviceIndex = 0; deviceIndex < m_TargetDevices.Count; deviceIndex++)
                {
                    m_TargetDevices[deviceIndex].EnqueueFileUpload(
                        null,
                        fileName,
                        this.tbUploadVersion.Text,
                        runlevel.GetValueOrDefault(ENetRunlevel.Unknown),
                        this.cbClearFileSystem.IsChecked.GetValueOrDefault(), 
                        file);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Closes without queuing anything on any device.
        /// </summary>
        private void HandleCancelButtonClick(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
