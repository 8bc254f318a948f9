using System.Net;

namespace A
{
    /// <summary>
    /// A socket of the UDP socket pool, shared by the blocks bound to its address and port: sends
    /// the first length bytes of data to the end point and returns how many bytes were sent.
    /// </summary>
    internal interface ISharedUdpSocket
    {
        int Send(byte[] data, int length, IPEndPoint endPoint);
    }
}
