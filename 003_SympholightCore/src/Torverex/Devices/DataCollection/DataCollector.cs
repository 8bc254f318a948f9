using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Newtonsoft.Json.Linq;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Description;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.DataCollection
{
	/// <summary>
	/// Writes each data set as a JSON file into the storage directory. Data sets are transferred
	/// only to a connected target.
	/// </summary>
	[SingletonService(typeof(IDataCollector))]
	public sealed class DataCollector : IDataCollector
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(DataCollector));

		private readonly object _sync = new object();
		private string _storageDirectory;
		private long _dataSetsCollected;
		private long _dataSetsTransferred;

		public IDateTimeProvider DateTimeProvider { get; set; }

		private DataTarget _target;

		public event EventHandler TargetChanged;

		/// <summary>
		/// Setting another target raises TargetChanged (on the caller's thread).
		/// </summary>
		public DataTarget Target
		{
			get => _target;
			set
			{
				if (ReferenceEquals(_target, value))
					return;
				_target = value;
				TargetChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public long DataSetsCollected => Interlocked.Read(ref _dataSetsCollected);

		public long DataSetsTransferred => Interlocked.Read(ref _dataSetsTransferred);

		public void SetStorageDirectory(string directory)
		{
			lock (_sync)
			{
				_storageDirectory = directory;
			}
		}

		public void PushConfiguration(IEnumerable<Layout> layouts)
		{
			var dataSet = new JObject
			{
				["type"] = "configuration",
				["layouts"] = new JArray(layouts.Select(layout => new JObject
				{
					["id"] = layout.ID.ToString(),
					["name"] = layout.Name,
					["groups"] = new JArray(layout.Groups.Select(group => group.Name)),
					["elements"] = layout.Elements.Count
				}))
			};
			Collect(dataSet);
		}

		public void PushSensorData(Guid deviceId, TorverexSensorType sensorType, int channel, DateTime time, double value)
		{
			var dataSet = new JObject
			{
				["type"] = "sensor",
				["device"] = deviceId.ToString(),
				["sensor"] = sensorType.ToString(),
				["channel"] = channel,
				["measured"] = time.ToString("o"),
				["value"] = value
			};
			Collect(dataSet);
		}

		private void Collect(JObject dataSet)
		{
			var time = DateTimeProvider?.Now ?? DateTime.Now;
			dataSet["time"] = time.ToString("o");
			lock (_sync)
			{
				if (_storageDirectory == null)
					return;

				try
				{
					Directory.CreateDirectory(_storageDirectory);
					var fileName = Path.Combine(_storageDirectory, time.ToString("yyyyMMdd-HHmmss-fffffff") + "-" + Guid.NewGuid().ToString("N") + ".json");
					File.WriteAllText(fileName, dataSet.ToString());
					Interlocked.Increment(ref _dataSetsCollected);
				}
				catch (IOException ex)
				{
					Log.Warn("Data set could not be stored in " + _storageDirectory, ex);
				}
				catch (UnauthorizedAccessException ex)
				{
					Log.Warn("Data set could not be stored in " + _storageDirectory, ex);
				}
			}
		}
	}
}
