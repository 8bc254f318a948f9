using System.Linq;

namespace SympholightCore.AppConfiguration
{
	public sealed partial class CoreLifetimeManager
	{
		/// <summary>
		/// The user's location library (below ProgramData).
		/// </summary>
		private const string SwiftLEDSettingsFilename = "Locations.xml";

		/// <summary>
		/// Below the app root: holds the file with the instance id.
		/// </summary>
		private const string DataDirectoryName = "Data";

		private const string DataCollectionDirectoryName = "DataCollection";

		private const string CacheManagerDirectoryName = "Cache";

		/// <summary>
		/// Stops the core: tears down what Initialize built and releases it (see Dispose); later
		/// calls do nothing.
		/// </summary>
		public void Shutdown()
		{
			Dispose();
		}

		/// <summary>
		/// Releases the core before an update installs over the program: the same as Shutdown.
		/// </summary>
		public void ReleaseCore()
		{
			Shutdown();
		}

		/// <summary>
		/// The ENet manager opens no port on the addresses the configuration disables, then starts
		/// looking for controllers. Cleanup disables it again.
		/// </summary>
		private void InitializeENetManager()
		{
			ENetManager.InterfaceFilter = m_configuration.DisabledEnetIpAddresses.ToArray();
			ENetManager.Enable();
		}
	}
}
