/*
 * Opens a modal show upload dialog for the selected Sympholight instance tree element, connected
 * to the address and port stored in the element's live device configuration. The devices manager,
 * show file manager, media manager and show thread given to the constructor are passed unchanged
 * to each ShowUploadDialog it creates. Only a SympholightShowElement or
 * LegacySympholightShowElement with a device configuration is handled. Any other element, a
 * missing configuration property or a null address leaves the method without a dialog or a
 * message.
 */
using Torverex.Content.MediaLibrary;
using SympholightCore.ENet.Management;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using System.Net;
using System.Windows;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel.Helper
{
	internal sealed class ShowUploadCommandBase
	{
		private readonly IShowFileManager showFileManager;
		private readonly MediaManager mediaManager;
		private readonly ISynchronizationTarget showThread;
		private readonly IDevicesManager devicesManager;


		public ShowUploadCommandBase(IDevicesManager devicesManager, IShowFileManager sm, MediaManager mm, ISynchronizationTarget showThread)
		{
			this.mediaManager = mm;
			this.showThread = showThread;
			this.showFileManager = sm;
			this.devicesManager = devicesManager;
		}

		internal void ExecuteShowUpload(TreeElement s)
		{
			if (s != null)
			{
				switch (s)
				{
					// The current element type also needs the hardware base property, because that
					// value decides the dialog's boolean flag.
					case SympholightShowElement shoElem when shoElem.LiveDevice?.DeviceConfiguration != null:
						{
							if (shoElem.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
								shoElem.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty) &&
								shoElem.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.HardwareBaseProperty))
							{
								var address = shoElem.LiveDevice.DeviceConfiguration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
								var port = shoElem.LiveDevice.DeviceConfiguration.GetPropertyValue<ushort>(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty);

								if (address != null)
								{
									// The hardware base is read only after the address check
									// passes, so a null address skips the read entirely.
									var hardwareBase = shoElem.LiveDevice.DeviceConfiguration.GetPropertyValue<SympholightHardwareBase>(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);


									// Both enum values are cast to int, so the comparison is by
									// numeric value; the flag is true only when the hardware base
									// equals QxOrElevenHx.
									var uploadWindow = new ShowUploadDialog(this.devicesManager, address, port, ((int)hardwareBase == (int)SympholightHardwareBase.QxOrElevenHx), this.showFileManager, this.mediaManager, this.showThread)
									{
										// The dialog is owned by the main window and centered on
										// it, so it stays in front of that window while open.
										Owner = Application.Current.MainWindow,
										WindowStartupLocation = WindowStartupLocation.CenterOwner
									};

									// The dialog gets the main window's Actipro theme so that it
									// matches the rest of the application.
									ActiproSoftware.Windows.Themes.ThemeManager.SetTheme(uploadWindow, ActiproSoftware.Windows.Themes.ThemeManager.GetTheme(Application.Current.MainWindow));

									// ShowDialog blocks until the dialog closes, so
									// ExecuteShowUpload returns only after the upload dialog is
									// done.
									uploadWindow.ShowDialog();
								}

							}
							break;
						}
					case LegacySympholightShowElement legacyEl when legacyEl.LiveDevice?.DeviceConfiguration != null:
						{
							// Legacy elements are not checked for a hardware base, so they always
							// open the dialog with the flag set to false.
							if (legacyEl.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
								legacyEl.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty))
							{
								var address = legacyEl.LiveDevice.DeviceConfiguration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
								var port = legacyEl.LiveDevice.DeviceConfiguration.GetPropertyValue<ushort>(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty);

								if (address != null)
								{
									var uploadWindow = new ShowUploadDialog(this.devicesManager, address, port, false, this.showFileManager, this.mediaManager, this.showThread)
									{
										Owner = Application.Current.MainWindow,
										WindowStartupLocation = WindowStartupLocation.CenterOwner
									};

									ActiproSoftware.Windows.Themes.ThemeManager.SetTheme(uploadWindow, ActiproSoftware.Windows.Themes.ThemeManager.GetTheme(Application.Current.MainWindow));

									// As in the branch above, this call blocks until the user
									// closes the dialog.
									uploadWindow.ShowDialog();
								}
							}
							break;
						}
				}
			}
		}
	}
}
