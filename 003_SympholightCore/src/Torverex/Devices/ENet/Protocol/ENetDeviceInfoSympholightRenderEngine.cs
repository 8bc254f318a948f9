namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Announcement of a render engine that works for Sympholight instances.
	/// </summary>
	public class ENetDeviceInfoSympholightRenderEngine : ENetDeviceInfoSympholight
	{
		protected override byte Kind => KindSympholightRenderEngine;
	}
}
