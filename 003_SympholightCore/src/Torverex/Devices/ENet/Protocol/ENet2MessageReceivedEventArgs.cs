using System;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A remote device sent a message.
	/// </summary>
	public class ENet2MessageReceivedEventArgs : EventArgs
	{
		public ENet2MessageReceivedEventArgs(IENet2Message message)
		{
			Message = message;
		}

		public IENet2Message Message { get; }
	}
}
