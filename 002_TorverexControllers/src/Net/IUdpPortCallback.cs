/*
 * Callbacks a UDP port uses to send discovery or disconnect messages and to hand over received
 * datagrams.
 */
namespace Torverex.Controllers.Net
{
	public interface IUdpPortCallback
	{
		void SendDiscoveryMessage();
		
		unsafe void HandleReceivedLocalMessage(byte* buffer, int receivedLength);
		unsafe void HandleReceivedMessage(SockAddrIn* senderIp, byte* buffer, int receivedLength);
		
		void SendDisconnectAll();
	}
}
