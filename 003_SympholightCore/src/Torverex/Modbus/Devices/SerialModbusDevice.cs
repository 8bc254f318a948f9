using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices.Values;

namespace Torverex.Modbus.Devices
{
	/// <summary>
	/// A Modbus RTU slave: on each poll it sends its next job when no answer is awaited, writes
	/// first, then the values that are due, one request per value. An answer completes the job;
	/// a job not answered in time is dropped (the value is tried again when next due).
	/// </summary>
	internal sealed class SerialModbusDevice : ISerialModbusDevice
	{
		private const int AnswerTimeoutMilliseconds = 500;

		private readonly IDeviceConfig _config;
		private readonly object _sync = new object();
		private readonly List<ModbusValue> _values;
		private readonly Queue<KeyValuePair<ModbusValue, Dictionary<ushort, ushort>>> _writes = new Queue<KeyValuePair<ModbusValue, Dictionary<ushort, ushort>>>();
		private readonly List<byte> _received = new List<byte>();
		private Job _pending;
		private bool _canDoValueProcessing = true;
		private long _overrideRefreshTime;

		public SerialModbusDevice(Guid id, IDeviceConfig config, string name, byte busId, Guid serialBusId)
		{
			Id = id;
			_config = config;
			Name = name;
			BusId = busId;
			SerialBusId = serialBusId;
			_values = config.ValueConfigs.Configs.Select(c => new ModbusValue(c, Write)).ToList();
			ModbusValues = new ModbusValues(_values);
		}

		public Guid Id { get; }

		public string Name { get; set; }

		public Guid DeviceConfigId => _config.Id;

		public bool IsActive { get; set; }

		public byte BusId { get; set; }

		public Guid SerialBusId { get; set; }

		public ModbusValues ModbusValues { get; }

		public event EventHandler<IModbusValueChangedEventArgs> ModbusValueChanged;

		public event EventHandler<DataFameEventArgs> SendDataFrameToDevice;

		public void SetCanDoValueProcessing(bool canDoValueProcessing, long overrideRefreshTimeInMilliseconds)
		{
			_canDoValueProcessing = canDoValueProcessing;
			_overrideRefreshTime = overrideRefreshTimeInMilliseconds;
		}

		public void ReUpdateAllValues()
		{
			lock (_sync)
			{
				foreach (var value in _values)
					value.NextRead = 0;
			}
		}

		/// <summary>
		/// Sends the next job if the device is active and nothing is awaited.
		/// </summary>
		internal void Poll(long now)
		{
			byte[] frame;
			lock (_sync)
			{
				if (_pending != null && now - _pending.SentAt < AnswerTimeoutMilliseconds)
					return;

				_pending = null;
				_received.Clear();
				if (!IsActive || !_canDoValueProcessing)
					return;

				_pending = NextJob(now);
				if (_pending == null)
					return;

				frame = _pending.Frame;
			}

			SendDataFrameToDevice?.Invoke(this, new DataFameEventArgs(frame));
		}

		public void ReceiveDataFrameFromDevice(byte[] data)
		{
			ModbusValue changed = null;
			lock (_sync)
			{
				if (_pending == null)
					return;

				_received.AddRange(data);
				var length = ModbusRtu.AnswerLength(_received);
				if (length == 0 || _received.Count < length)
					return;

				var answer = _received.Take(length).ToArray();
				var job = _pending;
				_pending = null;
				_received.Clear();
				if (answer[0] != BusId || !ModbusRtu.HasValidCrc(answer) || (answer[1] & 0x80) != 0)
					return;

				if (job.Write == null)
				{
					var registers = new Dictionary<ushort, ushort>();
					for (var i = 0; i < job.Count && 4 + 2 * i < answer.Length - 2; i++)
						registers[(ushort) (job.Start + i)] = (ushort) (answer[3 + 2 * i] << 8 | answer[4 + 2 * i]);
					if (job.Value.Update(registers))
						changed = job.Value;
				}
				else
				{
					foreach (var refresh in job.Value.ValueConfig.RefreshTimesAfterWrite)
					{
						var value = _values.FirstOrDefault(v => v.Identifier == refresh.ValueIdentifier);
						if (value != null)
							value.NextRead = job.SentAt + refresh.DelayMilliseconds;
					}
				}
			}

			if (changed != null)
				ModbusValueChanged?.Invoke(this, new ModbusValueChangedEventArgs(changed));
		}

		private void Write(ModbusValue value, object content)
		{
			lock (_sync)
			{
				_writes.Enqueue(new KeyValuePair<ModbusValue, Dictionary<ushort, ushort>>(value, value.ToRegisters(content)));
			}
		}

		private Job NextJob(long now)
		{
			if (_writes.Count > 0)
			{
				var write = _writes.Dequeue();
				var start = write.Value.Keys.Min();
				var values = write.Value.OrderBy(p => p.Key).Select(p => p.Value).ToArray();
				return new Job(write.Key, start, values.Length, now, ModbusRtu.WriteRegisters(BusId, start, values), values);
			}

			foreach (var value in _values)
			{
				if (!value.IsReadable || value.Registers.Count == 0 || value.NextRead > now)
					continue;

				value.NextRead = now + RefreshPeriod(value);
				var start = value.Registers[0];
				var count = value.Registers[value.Registers.Count - 1] - start + 1;
				var function = value.ValueConfig.ReadFunction == ModbusReadFunction.HoldingRegister ? ModbusRtu.ReadHoldingRegisters : ModbusRtu.ReadInputRegisters;
				return new Job(value, start, count, now, ModbusRtu.ReadRegisters(BusId, function, start, (ushort) count), null);
			}

			return null;
		}

		private long RefreshPeriod(ModbusValue value)
		{
			long period = value.RefreshTimeInSeconds > 0 ? value.RefreshTimeInSeconds * 1000L
				: value.ValueConfig.RefreshTime > 0 ? value.ValueConfig.RefreshTime : _config.DefaultRefreshTime;
			return _overrideRefreshTime > 0 && period >= 60000 ? _overrideRefreshTime : period;
		}

		private sealed class Job
		{
			public Job(ModbusValue value, ushort start, int count, long sentAt, byte[] frame, ushort[] write)
			{
				Value = value;
				Start = start;
				Count = count;
				SentAt = sentAt;
				Frame = frame;
				Write = write;
			}

			public ModbusValue Value { get; }
			public ushort Start { get; }
			public int Count { get; }
			public long SentAt { get; }
			public byte[] Frame { get; }
			public ushort[] Write { get; }
		}
	}
}
