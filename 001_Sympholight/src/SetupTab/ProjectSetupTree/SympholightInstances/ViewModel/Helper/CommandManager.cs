/*
 * Turns commands invoked on tree elements for Sympholight instances into actions. Some actions
 * send remote commands through the remote control that IRemoteInstanceManager returns for an
 * element's live device. Others open a browser on the instance's web server. The GoTo handlers
 * first resolve an address and port with GetConnectionDataFromTreeElement, then pass them to an
 * OpenURL overload, and every overload ends in the string overload that launches the URL. An
 * unhandled element type, a missing live device or a null remote control makes a handler return
 * without acting or reporting anything.
 */
namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel.Helper
{
	using Torverex.Contracts.Internal.Threading;
	using SympholightCore.ENet.Management;
	using Torverex.Devices.Contracts.Internal.DeviceManagement;
	using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet;
	using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
	using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
	using Torverex.Devices.Interfaces.Protocols.ENet.Management;
	using System;
	using System.Net;

	internal sealed class CommandManager
	{
		private readonly log4net.ILog logger = log4net.LogManager.GetLogger(Torverex.Contracts.Internal.Log.Categories.Sympholight.Plugins.InstancesManagement);

		private readonly IRemoteInstanceManager remoteInstanceManager;

		public CommandManager(IRemoteInstanceManager remoteInstanceManager)
		{
			this.remoteInstanceManager = remoteInstanceManager;
		}

		/// <summary>
		/// Reads the live device's current IsMuted state and sends its inverse, so a muted instance
		/// is unmuted and an unmuted one is muted. The remote control is used only when the live
		/// device is an ILiveENet2InterfaceSympholight.
		/// </summary>
		public void ExecuteToggleMuteCmd(TreeElement obj)
		{
			if (obj is SympholightShowElement shoElem
				&& shoElem.LiveDevice != null)
			{
				var remoteControl = this.remoteInstanceManager.GetRemoteControl(shoElem.LiveDevice);
				if (shoElem.LiveDevice is ILiveENet2InterfaceSympholight livedev)
				{
					var isMuted = livedev.IsMuted;

					if (remoteControl != null)
					{
						remoteControl.SendMuteCommand(!isMuted);

					}
				}
			}

			// This is a separate check, not an else: a MySympholightShowElement is muted through
			// its parent view model instead of by a remote command.
			if (obj is MySympholightShowElement mySympholight)
			{
				mySympholight.ParentViewModel.MuteSympholight();
			}
		}

		internal void OnExecuteGoToSettingsCmd(TreeElement obj)
		{
			if (GetConnectionDataFromTreeElement(obj, out IPAddress address, out ushort port))
			{
				this.OpenURL(address, port, "/settings");
			}
		}

		internal void OnExecuteGoToStatusCmd(TreeElement obj)
		{
			if (GetConnectionDataFromTreeElement(obj, out IPAddress address, out ushort port))
			{
				this.OpenURL(address, port, "/interface");
			}
		}

		/// <summary>
		/// Port 80 selects the dashboard URL form with its own prefix, and any other port selects
		/// the http form with the alternate path. The port number is used only in this comparison
		/// and is not inserted into the URL here.
		/// </summary>
		internal void OnExecuteGoToDashboardCmd(TreeElement obj)
		{
			if (GetConnectionDataFromTreeElement(obj, out IPAddress address, out ushort port))
			{
				this.OpenURL(address, port == 80);
			}
		}

		internal void OnExecuteGoToHomepageCmd(TreeElement obj)
		{
			// The port is discarded, so the homepage opens at the host root on the scheme's
			// default port.
			if (GetConnectionDataFromTreeElement(obj, out IPAddress address, out ushort _))
			{
				OpenURL(address);
			}
		}

		internal void OpenURL(IPAddress address, bool isDefaultPort)
		{
			// An IPv6 literal must be bracketed in a URL host so that its colons are not read as a
			// port separator; for example, ::1 becomes [::1].
			var host = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + address + "]" : address.ToString();

			if (isDefaultPort)
			{
				this.OpenURL("<dashboard-url-prefix>" + host + "<dashboard-path>");
				return;
			}

			this.OpenURL("http://" + host + "<dashboard-alternate-path>");
		}

		/// <summary>
		/// Sends an unload-show command to the instance behind a SympholightShowElement or
		/// LegacySympholightShowElement that has a live device. The reset, restart and
		/// trigger-update handlers below follow the same two-case pattern.
		/// </summary>
		internal void OnExecuteUnloadShow(TreeElement s)
		{
			if (s != null)
			{
				switch (s)
				{
					case SympholightShowElement shoElem when shoElem.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(shoElem.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendUnloadShowCommand();
							}

							break;
						}
					case LegacySympholightShowElement legacyEl when legacyEl.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(legacyEl.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendUnloadShowCommand();
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Uses the same dispatch as OnExecuteUnloadShow but sends a reset-to-defaults command.
		/// </summary>
		internal void OnExecuteResetToDefaults(TreeElement s)
		{
			if (s != null)
			{
				switch (s)
				{
					case SympholightShowElement shoElem when shoElem.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(shoElem.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendResetToDefaultsCommand();
							}

							break;
						}
					case LegacySympholightShowElement legacyEl when legacyEl.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(legacyEl.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendResetToDefaultsCommand();
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Uses the same dispatch again, this time sending a restart command.
		/// </summary>
		internal void OnExecuteRestart(TreeElement s)
		{
			if (s != null)
			{
				switch (s)
				{
					case SympholightShowElement shoElem when shoElem.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(shoElem.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendRestartCommand();
							}

							break;
						}
					case LegacySympholightShowElement legacyEl when legacyEl.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(legacyEl.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendRestartCommand();
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Uses the same dispatch again, this time sending a trigger-update command.
		/// </summary>
		internal void OnExecuteTriggerUpdate(TreeElement s)
		{
			if (s != null)
			{
				switch (s)
				{
					case SympholightShowElement shoElem when shoElem.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(shoElem.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendTriggerUpdateCommand();
							}

							break;
						}
					case LegacySympholightShowElement legacyEl when legacyEl.LiveDevice != null:
						{
							var remoteControl = this.remoteInstanceManager.GetRemoteControl(legacyEl.LiveDevice);
							if (remoteControl != null)
							{
								remoteControl.SendTriggerUpdateCommand();
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Only SympholightShowElement is handled here. The remote control's
		/// IsCurrentlySharingLicense decides whether a release or a request is sent, which makes
		/// the command a toggle.
		/// </summary>
		internal void OnExecuteToggleSharedLicense(SympholightShowElement s)
		{
			if (s != null
				&& s.LiveDevice != null)
			{
				var remoteControl = this.remoteInstanceManager.GetRemoteControl(s.LiveDevice);
				if (remoteControl != null)
				{
					if (remoteControl.IsCurrentlySharingLicense)
					{
						remoteControl.SendShareLicenseRelease();
					}
					else
					{
						remoteControl.SendShareLicenseRequest();
					}
				}
			}
		}

		/// <summary>
		/// Resolves the web server endpoint for an element. The port starts at 80, so callers get
		/// 80 whenever it is not overwritten, and the method returns false when no branch yields an
		/// address. For a MySympholightShowElement the address and port come from the element
		/// itself. For the other two types both come from the live device configuration and are
		/// read only when both properties exist.
		/// </summary>
		private static bool GetConnectionDataFromTreeElement(TreeElement s, out IPAddress address, out ushort port)
		{
			address = null;
			port = 80;
			if (s is MySympholightShowElement)
			{
				var el = s as MySympholightShowElement;
				address = el.WebserverAddress;
				if (IPAddress.Parse("0.0.0.0").Equals(address))
				{
					address = IPAddress.Loopback;
				}
				port = (ushort)el.WebserverPort;
				return true;
			}

			if (s is SympholightShowElement)
			{
				var el = s as SympholightShowElement;
				if (el.LiveDevice?.DeviceConfiguration != null &&
				  el.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
				   el.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty))
				{
					address = el.LiveDevice.DeviceConfiguration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
					port = el.LiveDevice.DeviceConfiguration.GetPropertyValue<ushort>(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty);
					// A configured but null address counts as failure, so no URL is built from it.
					return address != null;
				}
			}
			else if (s is LegacySympholightShowElement)
			{
				var el = s as LegacySympholightShowElement;

				if (el.LiveDevice?.DeviceConfiguration != null &&
				  el.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
				   el.LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty))
				{
					address = el.LiveDevice.DeviceConfiguration.GetPropertyValue<IPAddress>(ENet2DeviceConfigurationSympholight.IpAddressProperty);
					port = el.LiveDevice.DeviceConfiguration.GetPropertyValue<ushort>(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty);
					return address != null;
				}
			}

			return false;
		}

		private void OpenURL(IPAddress address, int port, string path)
		{
			var url = string.Format("http://{0}:{1}{2}",
									address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + address + "]" : address,
									port,
									path);

			this.OpenURL(url);
		}

		private void OpenURL(IPAddress address)
		{
			var url = "http://" + (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + address + "]" : address) + "/";

			this.OpenURL(url);
		}

		private void OpenURL(string url)
		{
			// Process.Start with a URL hands it to the shell's default handler. If that throws,
			// the URL is passed as an argument to IExplore.exe. If that also throws, only an error
			// is logged, so callers never see an exception.
			try
			{
				System.Diagnostics.Process.Start(url);
			}
			catch (Exception)
			{
				try
				{
					System.Diagnostics.Process.Start("IExplore.exe", url);
				}
				catch (Exception)
				{
					this.logger.Error("Failed to open URL");
				}
			}
		}
	}
}
