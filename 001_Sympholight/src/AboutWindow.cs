/*
 * Shows an About dialog whose version label combines the assembly's version, service release
 * number, process bitness, informational version, a DirectX capability summary and the
 * executable's last write time. The label is built once in the constructor from the capability
 * service's current value and rebuilt whenever that service raises DirectXSurfaceLost. The window
 * subscribes to that event on construction and unsubscribes on closing and closed. The buttons
 * close the window, open a licenses dialog, or open a hyperlink's address.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Base.Utils;

namespace Sympholight
{
	public partial class AboutWindow : RibbonWindow
	{
        #region Private Fields

        /// <summary>
        /// Kept so the surface-lost handler can be detached later.
        /// </summary>
        private readonly Torverex.Devices.IDirectXCapsUi directXCapsUi;

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        /// <param name="directXCapsUi">The directX-device Capability-Service.</param>
        public AboutWindow(Torverex.Devices.IDirectXCapsUi directXCapsUi)
        {
            this.directXCapsUi = directXCapsUi;

            // Subscribed before InitializeComponent, but the handler only queues its work on the
            // dispatcher, so the label exists by the time any update runs.
            this.directXCapsUi.DirectXSurfaceLost += this.ProtectionUserInterfaceDirectXSurfaceLostEventHandler;

            // Must come before UpdateVersionTextBlock, because lblVersion is created here.
            this.InitializeComponent();

            this.UpdateVersionTextBlock(directXCapsUi.AvailableCaps);
        }

        #endregion

        /// <inheritdoc/>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.directXCapsUi.DirectXSurfaceLost -= this.ProtectionUserInterfaceDirectXSurfaceLostEventHandler;

            base.OnClosing(e);
        }

        /// <summary>
        /// Updates the copyrighttext with the new version.
        /// </summary>
        /// <param name="directXCapabilities">The directX capabilities which can be used for rendering on the device.</param>
        private void UpdateVersionTextBlock(Torverex.License.Contracts.Internal.DirectXCapabilities directXCapabilities)
        {
            // Updates the version number display.
            var value = ((Torverex.Base.Utils.CustomAttributes.ApplicationServiceReleaseVersionNumberAttribute)System.Reflection.Assembly
                             .GetExecutingAssembly().GetCustomAttributes(typeof(Torverex.Base.Utils.CustomAttributes.ApplicationServiceReleaseVersionNumberAttribute), false)[0]).ServiceReleaseNumber;
            // The executing assembly must carry ApplicationServiceReleaseVersionNumberAttribute;
            // otherwise indexing the empty attribute array with [0] throws, and so does the
            // constructor.
            var newVersion = $"Sympholight. Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToVersionString(value);
            // The suffix reflects the running process, so a 32-bit process on a 64-bit system
            // still shows "(32bit)".
            newVersion += Environment.Is64BitProcess ? " (64bit)" : " (32bit)";

            // Also indexes [0], so the assembly must carry an
            // AssemblyInformationalVersionAttribute too.
            var informationalVersion = ((System.Reflection.AssemblyInformationalVersionAttribute)System.Reflection.Assembly.GetExecutingAssembly()
                .GetCustomAttributes(typeof(System.Reflection.AssemblyInformationalVersionAttribute), false)[0]).InformationalVersion;
            newVersion += " " + informationalVersion;

            // Matches the flag value exactly: None, each single flag, or both flags combined. Any
            // other value appends no capability line.
            switch (directXCapabilities)
            {
                case Torverex.License.Contracts.Internal.DirectXCapabilities.None:
                    newVersion += "\n\nDevice6X9AboveOk: Neither supported";
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.Device6X9:
                    newVersion += "\n\nDevice6X9Ok: Supported, DeviceAbove: Not supported";
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.DeviceAbove:
                    newVersion += "\n\nDevice6X9Ok: Not supported, DeviceAboveOk: Supported";
                    break;
                case Torverex.License.Contracts.Internal.DirectXCapabilities.Device6X9 | Torverex.License.Contracts.Internal.DirectXCapabilities.DeviceAbove:
                    newVersion += "\n\nDevice6X9Ok: Supported, DeviceAboveOk: Supported";
                    break;
            }
            // Assigning Text replaces the whole label, so repeated calls from the surface-lost
            // handler rebuild it rather than appending to it.
            this.lblVersion.Text = newVersion;

            // Information about the running executable are put under the version number.
            var lastWriteTime = System.IO.File.GetLastWriteTime(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // The build date is the assembly file's last write time in local time, formatted
            // day.month.year with 24-hour hours, minutes and seconds. Copying or touching the file
            // changes it.
            this.lblVersion.Text += $"\n\nBuildDate: {lastWriteTime.ToString("dd.MM.yyyy HH:mm:ss")}";
        }

        #region Handle Events

        private void ProtectionUserInterfaceDirectXSurfaceLostEventHandler(
            object sender,
            Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<Torverex.License.Contracts.Internal.DirectXCapabilities> e)
        {
            // BeginInvoke queues the rebuild on the window's dispatcher thread without blocking
            // whoever raised the event. The new capabilities come from e.NewValue rather than from
            // AvailableCaps.
            this.Dispatcher.BeginInvoke((Action)(() => this.UpdateVersionTextBlock(e.NewValue)));
        }

        #region Buttons

        /// <summary>
        /// Close button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Licences button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void LicensesButtonClicked(object sender, RoutedEventArgs e)
        {
            // The licenses window is owned by this window's host window and centred over it, and
            // it stays out of the taskbar.
            var window = new LicensesWindow
            {
                ShowActivated = true,
                ShowInTaskbar = false,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The theme is applied to the new window's resources before it is shown, so it is
            // styled when it first renders.
            Apply3dLookTheme.ApplyTheme(window.Resources);

            // ShowDialog blocks until the licenses window closes.
            window.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Handles a hyperlink click on one of the links in the window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void HomepageLinkClicked(object sender, RoutedEventArgs e)
        {
            // Senders that are not Hyperlink elements are ignored.
            if (sender is System.Windows.Documents.Hyperlink hyperlink)
            {
                var url = hyperlink.NavigateUri.ToString();
                try
                {
                    // The URL is handed to the operating system shell, which opens it with the
                    // default handler.
                    System.Diagnostics.Process.Start(url);
                }
                catch
                {
                    // Any exception from starting the process is reported in a themed message box
                    // that includes the URL. It is not rethrown.
                    global::Sympholight.MessageBoxThemed.MessageBox.Show(
                        this,
                        "Unable to open your browser and navigate to this page.\r\nURL: " + url,
                        Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Handles the window's Closed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void HandleRibbonWindowClosed(object sender, EventArgs e)
        {
            // Detaches the same handler that OnClosing also removes, so no surface-lost event
            // reaches the window after it has closed.
            this.directXCapsUi.DirectXSurfaceLost -= this.ProtectionUserInterfaceDirectXSurfaceLostEventHandler;
        }

        #endregion
    }
}
