namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
	using System;
	using System.Linq;
	using System.Net;

	using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

	using Helper;

	/// <summary>
	/// Remote control of the instances in the tree: hands each element command to the
	/// <see cref="CommandManager"/>, which sends it through the remote instance manager, and opens
	/// the pages of an instance in the browser.
	/// </summary>
	internal sealed class RemoteControlViewModel
	{
		private const int RestHttpPort = 5000;

		private const int RestHttpsPort = 5001;

		private readonly log4net.ILog logger = log4net.LogManager.GetLogger(Torverex.Contracts.Internal.Log.Categories.Sympholight.Plugins.InstancesManagement);

		private readonly CommandManager commandManager;

		public RemoteControlViewModel(IRemoteInstanceManager remoteInstanceManager)
		{
			this.commandManager = new CommandManager(remoteInstanceManager);
		}

		/// <summary>
		/// Shares the licence with the instance, or releases it when it is already shared.
		/// </summary>
		public void Execute(SympholightShowElement element) => this.ToggleShareLicense(element);

		public void ToggleShareLicense(SympholightShowElement element) => this.commandManager.OnExecuteToggleSharedLicense(element);

		public void ToggleMuteShowLicense(TreeElement element) => this.commandManager.ExecuteToggleMuteCmd(element);

		public void ToggleMuteState(MySympholightShowElement element) => this.commandManager.ExecuteToggleMuteCmd(element);

		public void UnloadShow(TreeElement element) => this.commandManager.OnExecuteUnloadShow(element);

		public void RestartDevice(TreeElement element) => this.commandManager.OnExecuteRestart(element);

		public void StartUpdate(TreeElement element) => this.commandManager.OnExecuteTriggerUpdate(element);

		public void ResetToDefault(TreeElement element) => this.commandManager.OnExecuteResetToDefaults(element);

		/// <summary>
		/// Opens the remote control (the dashboard) of the instance in the browser.
		/// </summary>
		public void OpenWaveMode(TreeElement element) => this.commandManager.OnExecuteGoToDashboardCmd(element);

		public void OpenUrl(MySympholightShowElement element) => this.commandManager.OnExecuteGoToDashboardCmd(element);

		/// <summary>
		/// Opens the REST API's Swagger page of a remote instance on its first address; a remote
		/// instance serves the REST API over HTTPS, as configured by default.
		/// </summary>
		public void OpenSwagger(SympholightShowElementBase element)
		{
			var address = element.GetIpAddresses().Select(a => IPAddress.TryParse(a, out var ip) ? ip : null).FirstOrDefault(ip => ip != null);
			if (address != null)
			{
				this.OpenSwagger(address, true);
			}
		}

		public void OpenSwagger(IPAddress address, bool https)
		{
			var host = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + address + "]" : address.ToString();
			this.OpenUrl(string.Format("{0}://{1}:{2}/swagger", https ? "https" : "http", host, https ? RestHttpsPort : RestHttpPort));
		}

		/// <summary>
		/// The scheduler page's address is not known to this tool: nothing is opened.
		/// </summary>
		public void OpenScheduler(TreeElement element)
		{
			this.logger.Warn("The scheduler page of the instance is not available");
		}

		/// <summary>
		/// The remote control client offers no log file transfer: nothing is downloaded.
		/// </summary>
		public void DownloadLogFiles(TreeElement element)
		{
			this.logger.Warn("Log files cannot be downloaded from the instance");
		}

		private void OpenUrl(string url)
		{
			try
			{
				System.Diagnostics.Process.Start(url);
			}
			catch (Exception)
			{
				this.logger.Error("Failed to open URL");
			}
		}
	}
}
