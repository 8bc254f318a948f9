using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using log4net;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Dali
{
	/// <summary>
	/// The engine of one DALI line. Its thread works off the line's jobs in order: the commands
	/// for its devices and the tasks set through TaskManageMode. The query task (scan) asks every
	/// short address whether control gear is present (an answer or a collision means yes) and of
	/// what device type, and reports the devices found and those no longer there; the addressing
	/// tasks give short addresses to the gear. The event messages the input devices of the line
	/// send reach it as input signals.
	/// </summary>
	public sealed class DaliLineEngine : IDaliLineEngine
	{
		private const byte QueryControlGearPresent = 0x91;
		private const byte QueryDeviceType = 0x99;
		private const byte QueryActualLevel = 0xA0, QueryGroups0To7 = 0xC0, QueryGroups8To15 = 0xC1;
		private const byte Terminate = 0xA1, Initialise = 0xA5, Randomise = 0xA7, Compare = 0xA9, Withdraw = 0xAB;
		private const byte SearchAddressH = 0xB1, SearchAddressM = 0xB3, SearchAddressL = 0xB5, ProgramShortAddress = 0xB7, VerifyShortAddress = 0xB9;
		private const byte SetDtr0 = 0xA3, EnableDeviceType = 0xC1, Reset = 0x20, StoreDtrAsShortAddress = 0x80, SelectDimmingCurve = 0xE3;
		private const byte StoreDtrAsMaxLevel = 0x2A, StoreDtrAsMinLevel = 0x2B, StoreDtrAsSystemFailureLevel = 0x2C, StoreDtrAsPowerOnLevel = 0x2D;
		private const byte StoreDtrAsFadeTime = 0x2E, StoreDtrAsFadeRate = 0x2F, StoreDtrAsScene = 0x40, RemoveFromScene = 0x50;
		private const string SceneValueKey = "BallastSceneValue";
		private static readonly ILog Log = LogManager.GetLogger(typeof(DaliLineEngine));

		private readonly BlockingCollection<Action> _jobs = new BlockingCollection<Action>();
		private readonly HashSet<byte> _ballasts = new HashSet<byte>();
		private readonly HashSet<byte> _online = new HashSet<byte>();
		private readonly Dictionary<uint, DeviceConfig> _configs = new Dictionary<uint, DeviceConfig>();
		private Thread _thread;
		private TaskManageType _taskManageMode;
		private volatile bool _stopTask;
		private byte? _lineNo;
		private IDaliInterface _interface;

		public DaliLineEngine(Guid id, DaliLineInputType lineInputType, TaskManageType taskManageMode)
		{
			Id = id;
			LineInputType = lineInputType;
			_taskManageMode = taskManageMode;
		}

		public Guid Id { get; }

		public string DisplayName { get; set; }

		public DaliLineInputType LineInputType { get; set; }

		public IDaliInterface Interface
		{
			get => _interface;
			set
			{
				if (_interface != null)
					_interface.DaliFrameReceived -= OnDaliFrameReceived;
				_interface = value;
				if (_interface != null)
					_interface.DaliFrameReceived += OnDaliFrameReceived;
			}
		}

		public bool IsConnected => _lineNo != null && Interface != null;

		public TaskManageType TaskManageMode
		{
			get => _taskManageMode;
			set
			{
				_taskManageMode = value;
				_stopTask = value == TaskManageType.Stop;
				if (!IsConnected)
					return;

				if (value == TaskManageType.Query)
					Enqueue(Scan);
				else if (value == TaskManageType.AddressAll || value == TaskManageType.AddressUnaddressed)
					Enqueue(() => Address(value == TaskManageType.AddressAll));
			}
		}

		public event EventHandler<DaliDevicesEventArgs> DevicesChanged;

		public event EventHandler<DaliLineEngineEventArgs> LineEngineChanged;

		public event EventHandler<DaliDevicePropertyEventArgs> DevicePropertyChanged;

		public event EventHandler<bool> UnaddressedDevicesPresentChanged;

		/// <summary>
		/// An event message of an input device of the line (see OnDaliFrameReceived).
		/// </summary>
		public event EventHandler<DaliInputSignalEventArgs> DeviceInputSignal;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This engine polls no input devices, so it finds none it can't use.
		/// </summary>
		public bool HasInvalidInputDevices => false;

		public DaliThreadState ThreadState => _thread != null && _thread.IsAlive ? DaliThreadState.Running : DaliThreadState.Stopped;

		public void StartEngineThread()
		{
			if (_thread != null)
				return;

			_thread = new Thread(Run) { IsBackground = true, Name = "DALI line " + Id };
			_thread.Start();
		}

		public void StopEngineThread()
		{
			_jobs.CompleteAdding();
			_thread?.Join(5000);
		}

		public void Connect(byte lineNo)
		{
			_lineNo = lineNo;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Connected));
			// A line with devices of the show is scanned when connected: the manager waits for the
			// ballasts of a loaded show to be found on it and their values read (the mass
			// initialization). The kept settings of its ballasts are written first, also when the
			// line connects again: what was sent just before a reconnect may not have reached it.
			lock (_configs)
			{
				foreach (var entry in _configs)
				{
					var shortAddress = (byte) (entry.Key >> 8);
					if (entry.Key >> 16 == (uint) DaliProtocolType.Ballast && shortAddress < 64 && entry.Value.Values.Count > 0)
					{
						var keyValues = entry.Value.Values.Select(value => new DaliKeyValuePair(value.Key, value.Value)).ToList();
						Enqueue(() => WriteBallastConfig(shortAddress, keyValues));
					}
				}

				if (_configs.Count > 0)
					Enqueue(Scan);
			}
		}

		public void Disconnect()
		{
			_lineNo = null;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Disconnected));
		}

		public void ExecuteDeviceInstantCommand(DaliInstantDeviceCommand command)
		{
			Enqueue(() =>
			{
				foreach (var frame in command.ToFrames())
					Send(frame);
			});
		}

		/// <summary>
		/// Keeps the settings of the device (later ones replace earlier ones of the same key) and,
		/// for a ballast, writes them to it.
		/// </summary>
		public void AssignDeviceConfig(DaliProtocolType protocolType, byte shortAddress, byte instanceNo, Guid deviceId, DaliDeviceType deviceType,
			Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> inputInstances, List<DaliKeyValuePair> keyValues)
		{
			var key = DaliDevicesEventArgs.ToDeviceAddressKey(protocolType, shortAddress, instanceNo);
			DeviceConfig config;
			lock (_configs)
			{
				if (!_configs.TryGetValue(key, out config))
					_configs[key] = config = new DeviceConfig();
				config.DeviceId = deviceId;
				config.DeviceType = deviceType;
				if (inputInstances != null)
					foreach (var instance in inputInstances)
						config.InputInstances[instance.Key] = instance.Value;
				if (keyValues != null)
					foreach (var keyValue in keyValues)
						config.Values[keyValue.Key] = keyValue.Value;
			}

			if (protocolType == DaliProtocolType.Ballast && shortAddress < 64 && keyValues != null && keyValues.Count > 0)
				Enqueue(() => WriteBallastConfig(shortAddress, keyValues));
		}

		public void RemoveDeviceConfig(DaliProtocolType protocolType, byte shortAddress, byte instanceNo)
		{
			lock (_configs)
				_configs.Remove(DaliDevicesEventArgs.ToDeviceAddressKey(protocolType, shortAddress, instanceNo));
		}

		public void DeleteRealDeviceShortAddress(DaliProtocolType protocolType, byte shortAddress)
		{
			if (protocolType != DaliProtocolType.Ballast || shortAddress >= 64)
				return;

			Enqueue(() =>
			{
				Special(SetDtr0, 0xFF);
				SendToDevice(shortAddress, StoreDtrAsShortAddress, true);
				Forget(shortAddress);
			});
		}

		public void ModifyRealDeviceShortAddress(DaliProtocolType protocolType, byte oldShortAddress, byte newShortAddress)
		{
			if (protocolType != DaliProtocolType.Ballast || oldShortAddress >= 64 || newShortAddress >= 64)
				return;

			Enqueue(() =>
			{
				Special(SetDtr0, (byte) (newShortAddress << 1 | 1));
				SendToDevice(oldShortAddress, StoreDtrAsShortAddress, true);
				Forget(oldShortAddress);
				if (Query(newShortAddress, QueryControlGearPresent, out _) == ENetLineStatus.NoAnswer)
					return;

				_ballasts.Add(newShortAddress);
				ReportPresent(newShortAddress, false);
			});
		}

		public void RescanRealDevice(DaliProtocolType protocolType, byte shortAddress)
		{
			if (protocolType != DaliProtocolType.Ballast || shortAddress >= 64)
				return;

			Enqueue(() =>
			{
				var status = Query(shortAddress, QueryControlGearPresent, out _);
				if (status == ENetLineStatus.NoAnswer)
				{
					if (_ballasts.Remove(shortAddress))
					{
						_online.Remove(shortAddress);
						OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceLose, shortAddress, false);
					}

					return;
				}

				_ballasts.Add(shortAddress);
				_online.Remove(shortAddress);
				ReportPresent(shortAddress, status == ENetLineStatus.Collision);
			});
		}

		public void ResetRealDevice(DaliProtocolType protocolType, byte shortAddress)
		{
			if (protocolType == DaliProtocolType.Ballast && shortAddress < 64)
				Enqueue(() => SendToDevice(shortAddress, Reset, true));
		}

		public void RemoveRealDevice(DaliProtocolType protocolType, byte shortAddress)
		{
			if (protocolType == DaliProtocolType.Ballast && shortAddress < 64)
				Enqueue(() => Forget(shortAddress));
		}

		/// <summary>
		/// Queues a job for the engine thread; once the engine is stopped, jobs are dropped.
		/// </summary>
		private void Enqueue(Action job)
		{
			try
			{
				_jobs.Add(job);
			}
			catch (InvalidOperationException)
			{
				Log.Debug("DALI line " + DisplayName + " is stopped; job dropped.");
			}
		}

		private void Run()
		{
			foreach (var job in _jobs.GetConsumingEnumerable())
			{
				try
				{
					job();
				}
				catch (Exception exception)
				{
					Log.Error("DALI line " + DisplayName, exception);
				}
			}
		}

		private void Send(IDaliCommandFrame frame)
		{
			var lineNo = _lineNo;
			var daliInterface = Interface;
			if (lineNo == null || daliInterface == null)
				return;

			daliInterface.SendDaliCommandFrame(DaliInterfaceCommandFrame.CreateToControllerFrame(lineNo.Value, frame));
		}

		private ENetLineStatus Query(byte shortAddress, byte opcode, out byte answer)
		{
			answer = 0;
			var lineNo = _lineNo;
			var daliInterface = Interface;
			if (lineNo == null || daliInterface == null)
				return ENetLineStatus.NoAnswer;

			var frame = DaliInterfaceCommandFrame.CreateToControllerFrame(lineNo.Value, DaliInstantDeviceCommand.AddressByte(DaliAddressType.Short, shortAddress, true), opcode, 0,
				16, false, (byte) DaliCommandPriority.Normal);
			return daliInterface.QueryDaliCommandFrame(frame, out answer);
		}

		private void Scan()
		{
			_stopTask = false;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Scanning));
			var found = new HashSet<byte>();
			for (byte address = 0; address < 64 && !_stopTask; address++)
			{
				LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.ScanningBallasts,
					new DaliLineEngineEventArgs.ProgressInfo(address, 0, 63)));
				if (Query(address, QueryControlGearPresent, out _) == ENetLineStatus.NoAnswer)
					continue;

				found.Add(address);
				var collision = Query(address, QueryDeviceType, out _) == ENetLineStatus.Collision;
				if (_ballasts.Add(address) || collision)
				{
					OnDevicesChanged(collision ? DaliDevicesEventArgs.DevicesEventType.DeviceCollision : DaliDevicesEventArgs.DevicesEventType.DeviceFound, address, collision);
					ReportPresent(address, collision);
				}
				else if (_online.Add(address))
					OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceOnline, address, false);
			}

			if (!_stopTask)
			{
				foreach (var lost in new List<byte>(_ballasts))
				{
					if (found.Contains(lost))
						continue;

					_ballasts.Remove(lost);
					_online.Remove(lost);
					OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceLose, lost, false);
				}
			}

			_taskManageMode = TaskManageType.External;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Ready));
		}

		/// <summary>
		/// Gives short addresses to the control gear of the line (all of it, or the gear without
		/// one): the gear picks random addresses, the lowest is found by binary search with
		/// COMPARE, given the next free short address and withdrawn, until no gear answers.
		/// </summary>
		private void Address(bool all)
		{
			_stopTask = false;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Addressing));
			var used = new HashSet<byte>();
			if (all)
			{
				_ballasts.Clear();
				_online.Clear();
			}
			else
				for (byte address = 0; address < 64; address++)
					if (Query(address, QueryControlGearPresent, out _) != ENetLineStatus.NoAnswer)
						used.Add(address);

			Special(Terminate, 0);
			Special(Initialise, all ? (byte) 0x00 : (byte) 0xFF, true);
			Special(Randomise, 0, true);
			Thread.Sleep(100);

			byte next = 0;
			while (!_stopTask)
			{
				var randomAddress = FindLowestRandomAddress();
				while (next < 64 && used.Contains(next))
					next++;
				if (randomAddress == null || next >= 64)
					break;

				SetSearchAddress(randomAddress.Value);
				Special(ProgramShortAddress, (byte) (next << 1 | 1));
				var verified = Special(VerifyShortAddress, (byte) (next << 1 | 1)) != ENetLineStatus.NoAnswer;
				Special(Withdraw, 0);
				if (!verified)
					continue;

				used.Add(next);
				_ballasts.Add(next);
				OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceAddressed, next, false);
			}

			Special(Terminate, 0);
			_taskManageMode = TaskManageType.External;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Ready));
		}

		private uint? FindLowestRandomAddress()
		{
			SetSearchAddress(0xFFFFFF);
			if (Special(Compare, 0) == ENetLineStatus.NoAnswer)
				return null;

			uint low = 0, high = 0xFFFFFF;
			while (low < high)
			{
				var middle = low + (high - low) / 2;
				SetSearchAddress(middle);
				if (Special(Compare, 0) == ENetLineStatus.NoAnswer)
					low = middle + 1;
				else
					high = middle;
			}

			return low;
		}

		private void SetSearchAddress(uint address)
		{
			Special(SearchAddressH, (byte) (address >> 16));
			Special(SearchAddressM, (byte) (address >> 8));
			Special(SearchAddressL, (byte) address);
		}

		/// <summary>
		/// Sends a special command (its opcode in the address byte) and returns what the line
		/// received.
		/// </summary>
		private ENetLineStatus Special(byte command, byte data, bool sendTwice = false)
		{
			var lineNo = _lineNo;
			var daliInterface = Interface;
			if (lineNo == null || daliInterface == null)
				return ENetLineStatus.NoAnswer;

			var frame = DaliInterfaceCommandFrame.CreateToControllerFrame(lineNo.Value, command, data, 0, 16, sendTwice, (byte) DaliCommandPriority.Normal);
			return daliInterface.QueryDaliCommandFrame(frame, out _);
		}

		private void OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType eventType, byte shortAddress, bool collision)
		{
			DeviceConfig config;
			lock (_configs)
				_configs.TryGetValue(DaliDevicesEventArgs.ToDeviceAddressKey(DaliProtocolType.Ballast, shortAddress, 255), out config);
			DevicesChanged?.Invoke(this, new DaliDevicesEventArgs(eventType, Id, DaliProtocolType.Ballast, shortAddress, 255, DaliDeviceType.BallastPowerSupply, collision,
				config?.DeviceId ?? Guid.Empty));
		}

		/// <summary>
		/// A ballast found by the scan (or asked again) is reported as addressed, which makes its
		/// live device, and then as online; a collision on its address is reported with both.
		/// </summary>
		private void ReportPresent(byte shortAddress, bool collision)
		{
			OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceAddressed, shortAddress, collision);
			_online.Add(shortAddress);
			OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceOnline, shortAddress, collision);
			if (!collision)
				ReadBallastValues(shortAddress);
		}

		/// <summary>
		/// Reads the actual level and the groups of a ballast and reports them as changed
		/// properties (the level as its arc power byte, the groups one bit per group).
		/// </summary>
		private void ReadBallastValues(byte shortAddress)
		{
			if (Query(shortAddress, QueryActualLevel, out var level) == ENetLineStatus.Answer)
				OnDevicePropertyChanged(shortAddress, DaliDevicePropertyIds.PropIdTargetLevel, DaliDevicePropertyEventArgs.PropertyValueType.Uint16, level);

			if (Query(shortAddress, QueryGroups0To7, out var low) == ENetLineStatus.Answer &&
			    Query(shortAddress, QueryGroups8To15, out var high) == ENetLineStatus.Answer)
				OnDevicePropertyChanged(shortAddress, DaliDevicePropertyIds.PropIdMemberOfGroups, DaliDevicePropertyEventArgs.PropertyValueType.Uint32,
					(uint) (high << 8 | low));

			// The ballast's values are read: the line reports it to the manager.
			OnDevicePropertyChanged(shortAddress, DaliDevicePropertyIds.PropIdValuesInitialized, DaliDevicePropertyEventArgs.PropertyValueType.Byte, (byte) 1);
		}

		private void OnDevicePropertyChanged(byte shortAddress, string propertyId, DaliDevicePropertyEventArgs.PropertyValueType valueType, object value)
		{
			DeviceConfig config;
			lock (_configs)
				_configs.TryGetValue(DaliDevicesEventArgs.ToDeviceAddressKey(DaliProtocolType.Ballast, shortAddress, 255), out config);
			DevicePropertyChanged?.Invoke(this, new DaliDevicePropertyEventArgs(DaliDevicePropertyEventArgs.PropertyEventType.EventOnChange, Id,
				config?.DeviceId ?? Guid.Empty, DaliProtocolType.Ballast, shortAddress, 255, propertyId, valueType, value));
		}

		private void Forget(byte shortAddress)
		{
			_online.Remove(shortAddress);
			if (_ballasts.Remove(shortAddress))
				OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType.DeviceLose, shortAddress, false);
		}

		/// <summary>
		/// Writes the settings of a ballast: each value goes to the data transfer register and is
		/// stored by its configuration command (sent twice). Levels are percent of the ballast's
		/// dimming curve; a scene value below 0 takes the ballast out of the scene.
		/// </summary>
		private void WriteBallastConfig(byte shortAddress, List<DaliKeyValuePair> keyValues)
		{
			var curve = DaliBallastDimmingCurveType.Logarithmic;
			lock (_configs)
			{
				if (_configs.TryGetValue(DaliDevicesEventArgs.ToDeviceAddressKey(DaliProtocolType.Ballast, shortAddress, 255), out var config) &&
				    config.Values.TryGetValue("BallastDimmingCurveType", out var stored) && stored is byte storedCurve)
					curve = (DaliBallastDimmingCurveType) storedCurve;
			}

			foreach (var keyValue in keyValues)
			{
				switch (keyValue.Key)
				{
					case "BallastMaxLevel":
						StoreLevel(shortAddress, StoreDtrAsMaxLevel, curve, keyValue.Value, false);
						break;
					case "BallastMinLevel":
						StoreLevel(shortAddress, StoreDtrAsMinLevel, curve, keyValue.Value, false);
						break;
					case "BallastSystemFailureLevel":
						StoreLevel(shortAddress, StoreDtrAsSystemFailureLevel, curve, keyValue.Value, true);
						break;
					case "BallastPowerOnLevel":
						StoreLevel(shortAddress, StoreDtrAsPowerOnLevel, curve, keyValue.Value, true);
						break;
					case "BallastFadeTime":
						Store(shortAddress, StoreDtrAsFadeTime, Convert.ToByte(keyValue.Value));
						break;
					case "BallastFadeRate":
						Store(shortAddress, StoreDtrAsFadeRate, Convert.ToByte(keyValue.Value));
						break;
					case "BallastDimmingCurveType":
						curve = (DaliBallastDimmingCurveType) Convert.ToByte(keyValue.Value);
						Special(SetDtr0, (byte) curve);
						Special(EnableDeviceType, 6);
						SendToDevice(shortAddress, SelectDimmingCurve, true);
						break;
					default:
						// Scene levels are doubles; the colour values of a scene (integers) go
						// with the colour commands, not here.
						if (keyValue.Key.StartsWith(SceneValueKey, StringComparison.Ordinal) && keyValue.Value is double level &&
						    byte.TryParse(keyValue.Key.Substring(SceneValueKey.Length), out var scene) && scene < 16)
						{
							if (level < 0)
								SendToDevice(shortAddress, (byte) (RemoveFromScene + scene), true);
							else
								StoreLevel(shortAddress, (byte) (StoreDtrAsScene + scene), curve, level, false);
						}

						break;
				}
			}
		}

		private void StoreLevel(byte shortAddress, byte storeCommand, DaliBallastDimmingCurveType curve, object percent, bool maskIsNoLevel)
		{
			Store(shortAddress, storeCommand, DaliGeneric.ConvertArcPercentToByte(curve, Convert.ToDouble(percent), maskIsNoLevel));
		}

		private void Store(byte shortAddress, byte storeCommand, byte value)
		{
			Special(SetDtr0, value);
			SendToDevice(shortAddress, storeCommand, true);
		}

		private void SendToDevice(byte shortAddress, byte opcode, bool sendTwice = false)
		{
			var lineNo = _lineNo;
			var daliInterface = Interface;
			if (lineNo == null || daliInterface == null)
				return;

			daliInterface.SendDaliCommandFrame(DaliInterfaceCommandFrame.CreateToControllerFrame(lineNo.Value,
				DaliInstantDeviceCommand.AddressByte(DaliAddressType.Short, shortAddress, true), opcode, 0, 16, sendTwice, (byte) DaliCommandPriority.Normal));
		}

		/// <summary>
		/// An event message (IEC 62386-103) of an input device of this line: bit 23 and bit 16 clear
		/// name the device by its short address (bits 22-17); bit 15 clear gives the instance type
		/// in bits 14-10, set the instance number; bits 9-0 are the event information. Messages of
		/// the group and instance addressing schemes name no device and are left out. The device
		/// and its instances come from the configuration the line was given.
		/// </summary>
		private void OnDaliFrameReceived(object sender, IDaliCommandFrame frame)
		{
			var data = frame.Data;
			if (!(frame is DaliInterfaceCommandFrame lineFrame) || lineFrame.LineNo != _lineNo || frame.BitCount != 24 || data.Length < 3
				|| (data[0] & 0x81) != 0)
				return;

			var shortAddress = (byte) (data[0] >> 1);
			var instanceField = (byte) ((data[1] >> 2) & 0x1F);
			var eventInfo = (ushort) (((data[1] & 0x03) << 8) | data[2]);
			var byInstanceNumber = (data[1] & 0x80) != 0;
			// The device's own configuration (instance 255) lists its instances; an instance that is a
			// system device of its own has a configuration under its instance number.
			var config = FindInputConfig(shortAddress, 255);
			byte instanceNo = byInstanceNumber ? instanceField : (byte) 0;
			var instanceType = byInstanceNumber ? (byte) 32 : instanceField;
			var instanceId = Guid.Empty;
			if (config != null)
			{
				foreach (var instance in config.InputInstances)
				{
					if (byInstanceNumber ? instance.Key == instanceField : (byte) instance.Value.Item1 == instanceField)
					{
						instanceNo = instance.Key;
						instanceType = (byte) instance.Value.Item1;
						instanceId = instance.Value.Item2;
						break;
					}
				}
			}
			var instanceConfig = FindInputConfig(shortAddress, instanceNo);
			var deviceId = instanceConfig?.DeviceId ?? config?.DeviceId ?? Guid.Empty;

			var signal = new DaliStdInputSignalEventArgs(Id, deviceId, DaliProtocolType.Input, shortAddress, instanceNo, instanceType, instanceId,
				eventInfo, eventInfo, 0, 0x3FF, 10, DaliInputSignalEventArgs.PushValueType.None);
			Enqueue(() => DeviceInputSignal?.Invoke(this, signal));
		}

		private DeviceConfig FindInputConfig(byte shortAddress, byte instanceNo)
		{
			DeviceConfig config;
			lock (_configs)
				if (!_configs.TryGetValue(DaliDevicesEventArgs.ToDeviceAddressKey(DaliProtocolType.Input, shortAddress, instanceNo), out config))
					_configs.TryGetValue(DaliDevicesEventArgs.ToDeviceAddressKey(DaliProtocolType.DaliPoll, shortAddress, instanceNo), out config);
			return config;
		}

		/// <summary>
		/// What the line knows of a device: the system device it is and its settings.
		/// </summary>
		private sealed class DeviceConfig
		{
			public Guid DeviceId;
			public DaliDeviceType DeviceType;
			public readonly Dictionary<byte, Tuple<DaliInputInstanceType, Guid>> InputInstances = new Dictionary<byte, Tuple<DaliInputInstanceType, Guid>>();
			public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		}
	}
}
