using System;
using System.Threading;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// Sends a request for a line of a device (RDM, DALI) and waits for the device's message that
	/// answers it; other messages of the device pass by.
	/// </summary>
	public static class ENetLineRequest
	{
		public static TAnswer Send<TAnswer>(RemoteENet2Device device, IENet2Message request, Func<TAnswer, bool> isAnswer, int timeoutMilliseconds)
			where TAnswer : class, IENet2Message
		{
			TAnswer answer = null;
			// Not disposed: an answer arriving just after the wait may still set it.
			var received = new ManualResetEventSlim();
			{
				EventHandler<ENet2MessageReceivedEventArgs> handler = (sender, e) =>
				{
					if (e.Message is TAnswer message && isAnswer(message) && Interlocked.CompareExchange(ref answer, message, null) == null)
						received.Set();
				};
				device.ENet2MessageReceived += handler;
				try
				{
					device.SendMessage(request, null);
					received.Wait(timeoutMilliseconds);
				}
				finally
				{
					device.ENet2MessageReceived -= handler;
				}
			}

			return answer;
		}
	}
}
