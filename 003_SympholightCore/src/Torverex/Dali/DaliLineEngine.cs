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
	/// what device type, and reports the devices found and those no longer there.
	/// </summary>
	public sealed class DaliLineEngine : IDaliLineEngine
	{
		private const byte QueryControlGearPresent = 0x91;
		private const byte QueryDeviceType = 0x99;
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
				if (value == TaskManageType.Query && IsConnected)
					_jobs.Add(Scan);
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

		private void OnDevicesChanged(DaliDevicesEventArgs.DevicesEventType eventType, byte shortAddress, bool collision)
		{
			DevicesChanged?.Invoke(this, new DaliDevicesEventArgs(eventType, Id, DaliProtocolType.Ballast, shortAddress, 255, DaliDeviceType.Ballast, collision));
		}
	}
}
