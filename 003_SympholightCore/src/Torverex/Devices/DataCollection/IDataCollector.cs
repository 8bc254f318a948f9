using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Description;

namespace Torverex.Devices.DataCollection
{
	/// <summary>
	/// Collects data sets about the installation (its configuration) in a storage directory and
	/// hands them to the data target, when one is configured.
	/// </summary>
	public interface IDataCollector
	{
		IDateTimeProvider DateTimeProvider { get; set; }

		/// <summary>
		/// Where the data sets go; null keeps them in the storage directory only.
		/// </summary>
		DataTarget Target { get; set; }

		event EventHandler TargetChanged;

		long DataSetsCollected { get; }

		long DataSetsTransferred { get; }

		void SetStorageDirectory(string directory);

		/// <summary>
		/// Collects the layouts of the show as a configuration data set.
		/// </summary>
		void PushConfiguration(IEnumerable<Layout> layouts);

		/// <summary>
		/// A value measured by a sensor of the device (channel 0 for its only one) at the given
		/// time.
		/// </summary>
		void PushSensorData(Guid deviceId, TorverexSensorType sensorType, int channel, DateTime time, double value);
	}
}
