namespace Torverex.Devices.DataCollection
{
	/// <summary>
	/// The receiver of the collected data sets, as the data-collection configuration names it.
	/// The receiver is a service outside this program; none is reachable from here, so a target
	/// stays unconnected and data sets stay in the storage directory.
	/// </summary>
	public sealed class DataTarget
	{
		private DataTarget(string configuration)
		{
			Configuration = configuration;
		}

		/// <summary>
		/// The configuration the target was made from.
		/// </summary>
		public string Configuration { get; }

		public bool IsConnected => false;

		/// <summary>
		/// The target of a data-collection configuration; null for none (no configuration).
		/// </summary>
		public static DataTarget CreateFromConfigData(string configData)
		{
			return string.IsNullOrWhiteSpace(configData) ? null : new DataTarget(configData);
		}

		public string GetConnectionStatus()
		{
			return IsConnected ? "Connected" : "Not connected";
		}
	}
}
