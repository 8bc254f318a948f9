/*
 * Window that sends one chosen file to the ENet devices given at construction. The browse button
 * fills in the file path, and the upload button first checks that path. The upload button then
 * picks a route by extension: a .eboot file is enqueued as a firmware upload on each device from
 * one shared open stream. Any other file is read fully into memory and enqueued as a file upload
 * with a name, a suggested runlevel and the live-upload flag. The window closes after enqueuing,
 * but stays open after a failed check or a refused firmware enqueue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Microsoft.Win32;
using Sympholight.MessageBoxThemed;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class FileUploadWindow : RibbonWindow
    {
        #region Fields

        /// <summary>
        /// Stored as passed in and read only when the upload button is clicked.
        /// </summary>
        private readonly IList<IManagedENetInterface> targetDevices;

        #endregion

        #region Contructors and Finalizers

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadWindow"/> class.
        /// </summary>
        /// <param name="targetDevices">
        /// The target devices.
        /// </param>
        public FileUploadWindow(IList<IManagedENetInterface> targetDevices)
        {
            this.targetDevices = targetDevices;
            InitializeComponent();
            // Lists every ENetRunlevel value and starts on the first one returned by
            // Enum.GetValues, which sorts by underlying value.
            this.comboBoxRunLevels.ItemsSource = Enum.GetValues(typeof(ENetRunlevel));
            this.comboBoxRunLevels.SelectedIndex = 0;
            // Preset for the name box; only the non-firmware route reads it.
            this.textBoxName.Text = "eBSUN";
        }

        #endregion

        #region Methods

        // ReSharper disable once UnusedParameter.Local
        private void HandleSourceFileBrowseButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                // ReSharper disable once LocalizableElement
                Filter = Properties.Resources.FixtureLibrary_Enet_DlgFilter
            };

            if (dialog.ShowDialog() == true)
            {
                this.textBoxFilename.Text = dialog.FileName;
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private void HandleUploadButtonClick(object? sender, RoutedEventArgs e)
        {
            // An empty path, or one that names no existing file, shows a warning and leaves the
            // window open.
            if (string.IsNullOrEmpty(this.textBoxFilename.Text) || !File.Exists(this.textBoxFilename.Text))
            {
                MessageBoxThemed.MessageBox.Show(Properties.Resources.FileUploadWindow_InvalidSourceFile, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var fileInfo = new FileInfo(this.textBoxFilename.Text);
            // The comparison ignores case, so .EBOOT also takes the firmware route.
            if (fileInfo.Extension.ToLowerInvariant() == ".eboot")
            {
                // All devices receive the same stream object, and the using block disposes it when
                // the loop ends or returns.
                using (FileStream fs = fileInfo.OpenRead())
                {
                    // Enqueue a firmware upload in each associated device
                    for (int index = 0; index < this.targetDevices.Count; index++)
                    {
                        // Spec v1.3 table 10: Just pass null as an transaction item.
                        if (!this.targetDevices[index].EnqueueFirmwareUpload(null, "EBOOT", this.checkBoxLiveUpload.IsChecked == true, fs))
                        {
                            // The first refusal stops the loop. Devices before it keep their
                            // enqueued uploads, later devices get none, and the window stays open.
                            MessageBoxThemed.MessageBox.Show(Properties.Resources.FileUploadWindow_CantEnqueueUpload, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Only this route requires a name; the firmware route passes the fixed name EBOOT.
                if (string.IsNullOrEmpty(this.textBoxName.Text))
                {
                    MessageBoxThemed.MessageBox.Show(Properties.Resources.FileUploadWindow_MustEnterName, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Cast as nullable so that, with nothing selected, the enqueue call falls back to
                // ENetRunlevel.Mixed.
                var selectedRunLevel = (ENetRunlevel?)this.comboBoxRunLevels.SelectedValue; // Spec: suggested Firmware runlevel.

                // The file is read once, and the same byte array goes to every device.
                var data = File.ReadAllBytes(this.textBoxFilename.Text);
                // The file name with its extension but without its directory, sent alongside the
                // name the user typed.
                var name = fileInfo.Name;

                // Enqueue a file upload in each associated device
                for (int index = 0; index < this.targetDevices.Count; index++)
                {
                    // Spec v1.3 table 9
                    this.targetDevices[index].EnqueueFileUpload(null, name, this.textBoxName.Text, selectedRunLevel ?? ENetRunlevel.Mixed, this.checkBoxLiveUpload.IsChecked == true, data);
                }
            }

            Close();
        }

        // ReSharper disable once UnusedParameter.Local
        private void HandleCancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
