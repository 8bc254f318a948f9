using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Torverex.Controllers.DeviceManagement;
using Torverex.Controllers.Dmx;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.DistributedData;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// A live device in the live device repository of the device manager. The configured device
	/// repository links it to the configured device of the show that names it; as a DMX
	/// controller it sends the frames scheduled for its DMX ports, patched by the configured
	/// device's universe list, on the next tick after they are due.
	/// </summary>
	public sealed unsafe class ManagedLiveDevice : Torverex.Controllers.DeviceManagement.LiveDevice, IDmxController
	{
		private readonly object _frameSync = new object();
		private readonly DevicesManager _devicesManager;
		private IDistributedObjectListProperty<int> _dmxUniverses;
		private int[] _universes = new int[0];
		private byte[][] _pendingFrames;
		private byte[] _pendingStartBytes;
		private long _pendingTimestamp;
		private uint _pendingFrameId;

		internal ManagedLiveDevice(DistributedRepository owner, string type, string identifier, ILiveDevice device, DevicesManager devicesManager)
			: base(owner, type, identifier)
		{
			Device          = device;
			_devicesManager = devicesManager;
		}

		public ILiveDevice Device { get; }

		public int PortCount => _universes.Length;

		public bool SupportsEpix => false;

		public bool SupportsDmxInput => false;

		public IReadOnlyList<bool> IsEpixEnabled => new bool[_universes.Length];

		public IReadOnlyList<bool> IsConfiguredAsDmxInput => new bool[_universes.Length];

		public IReadOnlyList<int> DmxUniverses => _universes;

		public IReadOnlyList<int> DmxSendLength => _universes.Select(u => 512).ToArray();

		public void SendCustomDmxFrame(int port, byte startByte, byte[] data)
		{
			if (!_devicesManager.MuteOutput && !_devicesManager.IsMuted)
				(Device as LiveENet2InterfaceLegacy)?.SendDmxFrame(port, startByte, data, 0);
		}

		public bool ScheduleNextFrame(byte* data, int[] portDataOffsets, byte[] startBytes, long timestamp, uint frameId)
		{
			var frames = new byte[portDataOffsets.Length][];
			for (var port = 0; port < frames.Length; port++)
			{
				var length = port < DmxSendLength.Count ? DmxSendLength[port] : 512;
				frames[port] = new byte[length];
				for (var i = 0; i < length; i++)
					frames[port][i] = data[portDataOffsets[port] + i];
			}

			lock (_frameSync)
			{
				_pendingFrames     = frames;
				_pendingStartBytes = startBytes;
				_pendingTimestamp  = timestamp;
				_pendingFrameId    = frameId;
			}

			return true;
		}

		public void ProcessNextTick(long timestamp)
		{
			byte[][] frames;
			byte[] startBytes;
			uint frameId;
			lock (_frameSync)
			{
				if (_pendingFrames == null || timestamp < _pendingTimestamp)
					return;

				frames         = _pendingFrames;
				startBytes     = _pendingStartBytes;
				frameId        = _pendingFrameId;
				_pendingFrames = null;
			}

			// While output is muted, due frames are dropped.
			if (_devicesManager.MuteOutput || _devicesManager.IsMuted)
				return;

			if (!(Device is LiveENet2InterfaceLegacy controller))
				return;

			for (var port = 0; port < frames.Length; port++)
				controller.SendDmxFrame(port, startBytes != null && port < startBytes.Length ? startBytes[port] : (byte) 0, frames[port], frameId);
		}

		protected internal override void OnConfigurationListUpdate<TValueType>(IDistributedObjectListProperty<TValueType> property, IReadOnlyCollection<TValueType> oldList, IReadOnlyCollection<TValueType> newList)
		{
			if (property.Name == DevicesManager.DmxUniversesPropertyName && newList is IReadOnlyCollection<int> universes)
				_universes = universes.ToArray();
		}

		protected override void OnAddedToProject([DisallowNull] ConfiguredDevice configuredDevice)
		{
			_dmxUniverses = _devicesManager.GetDmxUniversesProperty(configuredDevice);
			_universes    = _dmxUniverses?.Value.ToArray() ?? new int[0];
			_devicesManager.OnLiveDeviceLinked(this, configuredDevice);
		}

		protected override void OnRemovedFromProject()
		{
			_dmxUniverses = null;
			_universes    = new int[0];
			_devicesManager.OnLiveDeviceUnlinked(this);
		}
	}
}
