using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using log4net;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Dali
{
	/// <summary>
	/// The engine of one DALI line. Its thread works off the line's jobs in order: the commands
	/// for its devices and the tasks set through TaskManageMode. The query task (scan) asks every
	/// short address whether control gear is present (an answer or a collision means yes) and of
	/// what device type, and reports the devices found and those no longer there; the addressing
	/// tasks give short addresses to the gear.
	/// </summary>
	public sealed class DaliLineEngine : IDaliLineEngine
	{
		private const byte QueryControlGearPresent = 0x91;
		private const byte QueryDeviceType = 0x99;
		private const byte Terminate = 0xA1, Initialise = 0xA5, Randomise = 0xA7, Compare = 0xA9, Withdraw = 0xAB;
		private const byte SearchAddressH = 0xB1, SearchAddressM = 0xB3, SearchAddressL = 0xB5, ProgramShortAddress = 0xB7, VerifyShortAddress = 0xB9;
		private static readonly ILog Log = LogManager.GetLogger(typeof(DaliLineEngine));

		private readonly BlockingCollection<Action> _jobs = new BlockingCollection<Action>();
		private readonly HashSet<byte> _ballasts = new HashSet<byte>();
		private Thread _thread;
		private TaskManageType _taskManageMode;
		private volatile bool _stopTask;
		private byte? _lineNo;

		public DaliLineEngine(Guid id, DaliLineInputType lineInputType, TaskManageType taskManageMode)
		{
			Id = id;
			LineInputType = lineInputType;
			_taskManageMode = taskManageMode;
		}

		public Guid Id { get; }

		public string DisplayName { get; set; }

		public DaliLineInputType LineInputType { get; set; }

		public IDaliInterface Interface { get; set; }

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
					_jobs.Add(Scan);
				else if (value == TaskManageType.AddressAll || value == TaskManageType.AddressUnaddressed)
					_jobs.Add(() => Address(value == TaskManageType.AddressAll));
			}
		}

		public event EventHandler<DaliDevicesEventArgs> DevicesChanged;

		public event EventHandler<DaliLineEngineEventArgs> LineEngineChanged;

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
		}

		public void Disconnect()
		{
			_lineNo = null;
			LineEngineChanged?.Invoke(this, new DaliLineEngineEventArgs(DaliLineEngineEventArgs.DaliLineEngineEventType.Disconnected));
		}

		public void ExecuteDeviceInstantCommand(DaliInstantDeviceCommand command)
		{
			_jobs.Add(() =>
			{
				foreach (var frame in command.ToFrames())
					Send(frame);
			});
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
					OnDevicesChanged(collision ? DaliDevicesEventArgs.DevicesEventType.DeviceCollision : DaliDevicesEventArgs.DevicesEventType.DeviceFound, address, collision);
			}

			if (!_stopTask)
			{
				foreach (var lost in new List<byte>(_ballasts))
				{
					if (found.Contains(lost))
						continue;

					_ballasts.Remove(lost);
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
				_ballasts.Clear();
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
			DevicesChanged?.Invoke(this, new DaliDevicesEventArgs(eventType, Id, DaliProtocolType.Ballast, shortAddress, 255, DaliDeviceType.Ballast, collision));
		}
	}
}
