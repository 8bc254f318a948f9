using System.Net;

namespace A
{
    /// <summary>
    /// A block listening on a socket of the UDP socket pool: it is handed every datagram that
    /// arrives there, with the sender's end point.
    /// </summary>
    internal interface IUdpSocketListener
    {
        void HandleDatagram(byte[] data, IPEndPoint sender);
    }
}
