/*
 * Code-behind for the list of Sympholight instances. It opens a network configuration dialog for
 * the selected entry and handles Enter and Escape while a tree element is being edited. The dialog
 * and its view model are held in fields from opening until the view model raises CloseRequested,
 * which closes and disposes both. A static class defines the ConfigureNetwork routed command and
 * registers it for keyboard shortcuts.
 */
using System.Windows.Controls;
using SympholightCore.ENet.Management;
using System.Windows.Input;
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.Properties;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View
{
    /// <summary>
    /// Interaction logic for SympholightInstanceControl.xaml
    /// </summary>
    public partial class SympholightInstanceControl 
    {
        public SympholightInstanceControl()
        {
            InitializeComponent();
        }

        #region NetworkSettings

        //This must be able to configure the select device

        private NetworkConfigurationDialog m_NetworkConfigurationDialog;
        /// <summary>
        /// Both dialog fields are set only while the dialog is open and are cleared in
        /// NetworkDialogVmOnCloseRequested.
        /// </summary>
        private NetworkConfigurationDialogViewModel m_NetwordConfigurationDialogVM;

        /// <summary>
        /// The target map gets the selected interface only for hardware base CoreS_MMC or
        /// CoreS_MMCe. Other selections still open the dialog, with an empty map. Example: a
        /// CoreS_MMCe device yields one target with multicast false; a CoreS_MMC device yields one
        /// target with multicast true.
        /// </summary>
        private void ConfigureNetworkCmdExecuted(Object sender, RoutedEventArgs e)
        {
            var targets = new Dictionary<ILiveENet2InterfaceSympholight, ILiveDevice>();
            Boolean isMulticastActive = true;
            var selectedItem = (this.SympholightInstancesList.SelectedItem as SympholightShowElement);
            var intf = selectedItem?.SympholightInstance;
            var liveDev = selectedItem?.LiveDevice;
            // Without a device configuration the hardware base cannot be read, so no target is
            // added.
            if (liveDev?.DeviceConfiguration != null)
            {
                var hardwareVariantBase = liveDev.DeviceConfiguration.GetPropertyValue<SympholightHardwareBase>(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
                if (intf != null)
                {
                    if (hardwareVariantBase == SympholightHardwareBase.CoreS_MMC ||
                        hardwareVariantBase == SympholightHardwareBase.CoreS_MMCe)
                    {
                        targets.Add(intf, liveDev);
                        if (hardwareVariantBase == SympholightHardwareBase.CoreS_MMCe)
                        {
                            isMulticastActive = false;
                        }
                    }
                }
            }

            // No dialog opens when nothing is selected, or when the selection is not a
            // SympholightShowElement.
            if (selectedItem != null)
            {
                this.m_NetwordConfigurationDialogVM = new NetworkConfigurationDialogViewModel(
                    targets, isMulticastActive);
                this.m_NetwordConfigurationDialogVM.CloseRequested += this.NetworkDialogVmOnCloseRequested;

                this.m_NetworkConfigurationDialog = new NetworkConfigurationDialog
                {
                    Owner = Application.Current.MainWindow, 
                    DataContext = this.m_NetwordConfigurationDialogVM,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Blocks until the dialog closes.
                this.m_NetworkConfigurationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Unsubscribes first, then closes and disposes the window and the view model and drops
        /// both references. The null check makes any later call a no-op.
        /// </summary>
        private void NetworkDialogVmOnCloseRequested(object sender, EventArgs eventArgs)
        {
            if (this.m_NetwordConfigurationDialogVM != null)
            {
                this.m_NetwordConfigurationDialogVM.CloseRequested -= this.NetworkDialogVmOnCloseRequested;
                this.m_NetworkConfigurationDialog?.Close();
                this.m_NetworkConfigurationDialog?.Dispose();
                this.m_NetwordConfigurationDialogVM.Dispose();
                this.m_NetwordConfigurationDialogVM = null;
                this.m_NetworkConfigurationDialog = null;
            }
        }

        /// <summary>
        /// Enter ends editing by clearing EditMe on the element under the key, and Escape calls
        /// CancelEditMe. Both keys are marked handled even when no element is found; other keys
        /// pass through.
        /// </summary>
        private void BoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var item = (e.OriginalSource as FrameworkElement)?.DataContext as TreeElement;
                if (item != null)
                {
                    item.EditMe = false;
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                var item = (e.OriginalSource as FrameworkElement)?.DataContext as TreeElement;
                item?.CancelEditMe();
                e.Handled = true;
            }
        }

        #endregion
    }

    //https://stackoverflow.com/questions/4573621/accessing-commands-defined-in-xaml-from-code-behind
    //how to create a routed command in code which is compatible with a defined command in xaml files
    public static class SympholightInstancesCommands
    {
        /// <summary>
        /// The command is created once, when the class is first touched, and registered under the
        /// project-setup category, so first access to ConfigureNetwork also makes it available for
        /// keyboard shortcuts.
        /// </summary>
        static SympholightInstancesCommands()
        {
            ConfigureNetwork = new RoutedUICommand(Sympholight.Properties.Resources.ProjectSetupControllers_ConfigureNetwork, "ConfigureNetwork", typeof(SympholightInstancesCommands));
            KeyboardShortcutManager.CommandRegistry.RegisterCommand(SympholightConstants.CommandCategoryProjectSetup, "ConfigureNetwork", ConfigureNetwork);
        }
        /// <summary>
        /// Get-only, so the instance registered in the static constructor is the one XAML bindings
        /// receive.
        /// </summary>
        public static RoutedUICommand ConfigureNetwork { get; }
    }
}
