// Stand-in for an Art-Net node (a device, not rebuilt), kept with the controller stand-in: one
// UDP socket on port 6454 of its address (in a network namespace when one is given). It answers
// ArtPoll with an ArtPollReply (names, output ports and their universes), takes ArtAddress
// (names, net and sub-net, output universes) and records the ArtDmx packets it receives.
// The packet layout followed is that of Art-Net 4.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ENetControllerStandIn
{
    /// <summary>An ArtDmx packet the node received.</summary>
    public sealed class ReceivedArtDmx
    {
        public int Universe { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed class ArtNetNodeStandIn : IDisposable
    {
        public const int ArtNetPort = 6454;
        private readonly object _sync = new object();
        private readonly List<ReceivedArtDmx> _frames = new List<ReceivedArtDmx>();
        private readonly Socket _socket;
        private readonly Thread _thread;
        private volatile bool _disposed;

        public ArtNetNodeStandIn(IPAddress address, string shortName, string longName, string networkNamespace)
        {
            Address = address;
            ShortName = shortName;
            LongName = longName;
            _socket = networkNamespace == null ? CreateSocket() : NetworkNamespace.Run(networkNamespace, CreateSocket);
            _thread = new Thread(Receive) { IsBackground = true, Name = "Art-Net node " + address };
            _thread.Start();
        }

        public IPAddress Address { get; }
        public string ShortName { get; set; }
        public string LongName { get; set; }
        public byte Net { get; set; }
        public byte SubNet { get; set; }

        /// <summary>The universe switches (low four bits) of its output ports; at most four.</summary>
        public byte[] OutputUniverses { get; set; } = { 0, 1 };

        public int PollCount { get; private set; }

        /// <summary>Raised with a line for each ArtDmx packet received.</summary>
        public event EventHandler<string> Log;

        public IReadOnlyList<ReceivedArtDmx> Frames
        {
            get { lock (_sync) return _frames.ToArray(); }
        }

        public void Dispose()
        {
            _disposed = true;
            _socket.Close();
            _thread.Join(1000);
        }

        private Socket CreateSocket()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, ArtNetPort));
            return socket;
        }

        private void Receive()
        {
            var buffer = new byte[1024];
            while (!_disposed)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = _socket.ReceiveFrom(buffer, ref sender);
                }
                catch (SocketException) { if (_disposed) return; continue; }
                catch (ObjectDisposedException) { return; }

                if (length < 12 || Encoding.ASCII.GetString(buffer, 0, 8) != "Art-Net\0")
                    continue;

                var from = (IPEndPoint) sender;
                var opCode = buffer[8] | buffer[9] << 8;
                if (opCode == 0x2000)
                {
                    PollCount++;
                    Reply(from.Address);
                }
                else if (opCode == 0x6000 && length >= 107)
                {
                    lock (_sync)
                    {
                        if ((buffer[12] & 0x80) != 0) Net = (byte) (buffer[12] & 0x7F);
                        var shortName = ReadString(buffer, 14, 18);
                        var longName = ReadString(buffer, 32, 64);
                        if (shortName.Length > 0) ShortName = shortName;
                        if (longName.Length > 0) LongName = longName;
                        for (var i = 0; i < OutputUniverses.Length; i++)
                            if ((buffer[100 + i] & 0x80) != 0) OutputUniverses[i] = (byte) (buffer[100 + i] & 0x0F);
                        if ((buffer[104] & 0x80) != 0) SubNet = (byte) (buffer[104] & 0x0F);
                    }
                    Reply(from.Address);
                }
                else if (opCode == 0x5000 && length >= 18)
                {
                    var dataLength = Math.Min(length - 18, buffer[16] << 8 | buffer[17]);
                    var data = new byte[dataLength];
                    Array.Copy(buffer, 18, data, 0, dataLength);
                    var universe = buffer[14] | (buffer[15] & 0x7F) << 8;
                    lock (_sync) _frames.Add(new ReceivedArtDmx { Universe = universe, Data = data });
                    Log?.Invoke(this, "Art-Net universe " + universe + " frame " + buffer[12] + ", " + dataLength + " slots");
                }
            }
        }

        private void Reply(IPAddress to)
        {
            var reply = new byte[239];
            Encoding.ASCII.GetBytes("Art-Net\0").CopyTo(reply, 0);
            reply[8] = 0x00;
            reply[9] = 0x21;
            Address.GetAddressBytes().CopyTo(reply, 10);
            reply[14] = ArtNetPort & 0xFF;
            reply[15] = ArtNetPort >> 8;
            lock (_sync)
            {
                reply[18] = Net;
                reply[19] = SubNet;
                WriteString(reply, 26, 18, ShortName);
                WriteString(reply, 44, 64, LongName);
                reply[173] = (byte) OutputUniverses.Length;
                for (var i = 0; i < OutputUniverses.Length && i < 4; i++)
                {
                    reply[174 + i] = 0x80; // can output DMX
                    reply[190 + i] = OutputUniverses[i];
                }
            }
            reply[211] = 1;
            try
            {
                _socket.SendTo(reply, new IPEndPoint(to, ArtNetPort));
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static void WriteString(byte[] packet, int offset, int length, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, 0, packet, offset, Math.Min(length - 1, bytes.Length));
        }

        private static string ReadString(byte[] packet, int offset, int length)
        {
            var end = offset;
            while (end < offset + length && packet[end] != 0) end++;
            return Encoding.ASCII.GetString(packet, offset, end - offset);
        }
    }
}
