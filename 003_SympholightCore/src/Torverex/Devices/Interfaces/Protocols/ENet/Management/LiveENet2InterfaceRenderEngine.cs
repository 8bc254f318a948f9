using System;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Management
{
	/// <summary>
	/// A render engine working for Sympholight instances, known by its instance id.
	/// </summary>
	public class LiveENet2InterfaceRenderEngine : LiveENetInterface<Guid>, Torverex.Contracts.Internal.ILiveEngineENetInterface
	{
		public LiveENet2InterfaceRenderEngine(DevicesManager devicesManager, RemoteENet2DeviceRenderEngine device)
			: base(devicesManager, device, LiveDeviceType.ENet2RenderEngine)
		{
			Identifier = device.InstanceId;
			SetRemoteDevice(device);
		}

		/// <summary>
		/// The engine's id for the distributed lighting system: its instance id.
		/// </summary>
		public Torverex.Contracts.Internal.IEngineInstanceId EngineId => new RenderEngineInstanceId(Identifier);

		public override bool Represents(RemoteENetDevice device)
		{
			return device is RemoteENet2DeviceRenderEngine renderEngine && renderEngine.InstanceId == Identifier;
		}
	}
}
