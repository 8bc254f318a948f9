using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.Interfaces.Dmx
{
	/// <summary>
	/// RDM on the DMX ports of the controller: one request at a time, answered by the port's
	/// ENetRdmData with what it received.
	/// </summary>
	public sealed partial class ENetDmxInterface
	{
		/// <summary>
		/// How long the controller may take to answer (it waits for the devices itself).
		/// </summary>
		private const int RdmTimeoutMilliseconds = 1000;

		private readonly object _rdmSync = new object();

		public int PortCount => _universes?.Value?.Count ?? 0;

		public ENetLineStatus SendRdm(int port, byte[] request, out byte[] answer)
		{
			answer = null;
			var device = _controller.RemoteDevice;
			if (device == null || !device.Available)
				return ENetLineStatus.NoAnswer;

			lock (_rdmSync)
			{
				var message = new ENetRdmData { AddressMacTarget = new MacAddress(device.Mac), Port = (byte) port, Data = request };
				var response = ENetLineRequest.Send<ENetRdmData>(device, message, m => m.Port == port, RdmTimeoutMilliseconds);
				if (response == null)
					return ENetLineStatus.NoAnswer;

				answer = response.Data;
				return response.Status;
			}
		}
	}
}
