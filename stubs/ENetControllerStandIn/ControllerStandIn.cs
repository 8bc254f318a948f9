// Stand-in for an ENet controller (a DMX output device on the network). It is no rebuild of a
// device: it answers the program's ENet2 who-is-there requests with a device info, announces
// itself every second, records the blink, reset and DMX messages addressed to its hardware
// address and the files and firmware uploaded to it (FileUpload.cs), and can send DMX frames that
// come in on its ports.
// The wire form followed is the one of the program's ENet2 messages: header "ENT2", layer 1,
// layer 2, answer port, sequence, index, count (little endian), then the payload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ENetControllerStandIn
{
    /// <summary>
    /// A DMX frame the stand-in received for one of its ports.
    /// </summary>
    public sealed class ReceivedDmxFrame
    {
        public int Port { get; set; }
        public byte StartByte { get; set; }
        public uint FrameId { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The stand-in controller: one UDP socket on port 31772 of its address (in its network
    /// namespace when one is given), answering and recording until disposed.
    /// </summary>
    public sealed partial class ControllerStandIn : IDisposable
    {
        public const int ENetPort = 31772;
        private const uint Magic = 0x32544E45;
        private const ushort LayerGlobal = 1, LayerConnection = 2, LayerDmx = 3, LayerDevice = 5;
        private const ushort DeviceInfoAnswer = 2, ConnectionBlink = 2, DmxData = 1, DeviceReset = 1;
        private const byte KindDeviceInfo = 0, KindWhoIsThere = 1;

        private readonly object _sync = new object();
        private readonly List<ReceivedDmxFrame> _frames = new List<ReceivedDmxFrame>();
        private readonly Socket _socket;
        private readonly Thread _receiveThread;
        private readonly Timer _announceTimer;
        private volatile bool _disposed;
        private IPEndPoint _requester;

        /// <param name="address">The stand-in's address.</param>
        /// <param name="subnetMask">Its subnet mask.</param>
        /// <param name="mac">Its hardware address (six bytes).</param>
        /// <param name="name">The device name it reports.</param>
        /// <param name="deviceType">The ENet device type it reports.</param>
        /// <param name="networkNamespace">Path of a network namespace (/var/run/netns/NAME) to open
        /// the socket in, or null for the namespace of the process.</param>
        public ControllerStandIn(IPAddress address, IPAddress subnetMask, byte[] mac, string name, ushort deviceType, string networkNamespace)
        {
            Address = address;
            SubnetMask = subnetMask;
            Mac = mac;
            Name = name;
            DeviceType = deviceType;
            _socket = networkNamespace == null ? CreateSocket() : NetworkNamespace.Run(networkNamespace, CreateSocket);
            _receiveThread = new Thread(Receive) { IsBackground = true, Name = "ENet stand-in " + address };
            _receiveThread.Start();
            _announceTimer = new Timer(state => SendDeviceInfo(), null, 1000, 1000);
        }

        public IPAddress Address { get; }
        public IPAddress SubnetMask { get; }
        public byte[] Mac { get; }
        public string Name { get; set; }
        public ushort DeviceType { get; }

        /// <summary>Number of who-is-there requests received.</summary>
        public int WhoIsThereCount { get; private set; }

        /// <summary>Blink duration last asked for (ushort.MaxValue: until stopped, 0: off).</summary>
        public int? BlinkDuration { get; private set; }

        /// <summary>Number of reset commands received.</summary>
        public int ResetCount { get; private set; }

        /// <summary>Stops the periodic announcements (the device goes silent), or restarts them.</summary>
        public bool Silent { get; set; }

        public IReadOnlyList<ReceivedDmxFrame> Frames
        {
            get { lock (_sync) return _frames.ToArray(); }
        }

        public event EventHandler<string> Log;

        public void Dispose()
        {
            _disposed = true;
            _announceTimer.Dispose();
            _socket.Close();
            _receiveThread.Join(1000);
        }

        private Socket CreateSocket()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            // A device sends its broadcasts out on its own link, also where no route leads to
            // 255.255.255.255 (a namespace without a default route).
            NetworkNamespace.BindToAdapter(socket, Address);
            socket.Bind(new IPEndPoint(IPAddress.Any, ENetPort));
            return socket;
        }

        private void Receive()
        {
            var buffer = new byte[2048];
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

                if (((IPEndPoint) sender).Address.Equals(Address))
                    continue;
                try
                {
                    Handle(buffer, length, (IPEndPoint) sender);
                }
                catch (EndOfStreamException)
                {
                    // not a message of ours
                }
            }
        }

        private void Handle(byte[] buffer, int length, IPEndPoint sender)
        {
            var reader = new BinaryReader(new MemoryStream(buffer, 0, length));
            if (length < 18 || reader.ReadUInt32() != Magic)
                return;
            var layer1 = reader.ReadUInt16();
            var layer2 = reader.ReadUInt16();
            reader.ReadBytes(10); // answer port, sequence, index, count

            if (layer1 == LayerGlobal && reader.ReadByte() == KindWhoIsThere)
            {
                _requester = new IPEndPoint(sender.Address, ENetPort);
                WhoIsThereCount++;
                OnLog("who-is-there received");
                SendDeviceInfo();
            }
            else if (layer1 == LayerConnection && layer2 == ConnectionBlink && IsForMe(reader.ReadBytes(6)))
            {
                BlinkDuration = reader.ReadUInt16();
                OnLog("blink " + BlinkDuration);
            }
            else if (layer1 == LayerDevice && layer2 == DeviceReset && IsForMe(reader.ReadBytes(6)))
            {
                ResetCount++;
                OnLog("reset");
            }
            else if (layer1 == LayerDmx && layer2 == DmxData && IsForMe(reader.ReadBytes(6)))
            {
                var frame = new ReceivedDmxFrame { Port = reader.ReadByte(), StartByte = reader.ReadByte(), FrameId = reader.ReadUInt32() };
                frame.Data = reader.ReadBytes(reader.ReadUInt16());
                lock (_sync) _frames.Add(frame);
                OnLog("DMX port " + frame.Port + " frame " + frame.FrameId + ", " + frame.Data.Length + " slots");
            }
            else if (layer1 == LayerDevice && layer2 == FileUploadPart) HandleFileUpload(buffer, length, sender);
            else if (layer1 == LayerConfiguration && layer2 == ConfigurationSettings && IsForMe(reader.ReadBytes(6)))
                HandleConfiguration(reader);
            else
            {
                HandleLine(layer1, layer2, reader, sender);
            }
        }

        /// <summary>
        /// Sends a DMX frame that came in on one of its DMX input ports to the program that last
        /// asked who is there; false when none has asked yet.
        /// </summary>
        public bool SendDmxInput(int port, byte[] data)
        {
            var requester = _requester;
            if (requester == null)
                return false;

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            WriteHeader(writer, LayerDmx, DmxData);
            writer.Write(new byte[6]); // target: the program
            writer.Write((byte) port);
            writer.Write((byte) 0);    // start byte
            writer.Write(0u);          // frame id
            writer.Write((ushort) data.Length);
            writer.Write(data);
            writer.Flush();
            _socket.SendTo(stream.ToArray(), requester);
            return true;
        }

        private static void WriteHeader(BinaryWriter writer, ushort layer1, ushort layer2, uint sequence = 0, ushort index = 0, ushort count = 1)
        {
            writer.Write(Magic);
            writer.Write(layer1);
            writer.Write(layer2);
            writer.Write((ushort) ENetPort);
            writer.Write(sequence);
            writer.Write(index);
            writer.Write(count);
        }

        private bool IsForMe(byte[] mac)
        {
            if (mac.Length != 6) return false;
            for (var i = 0; i < 6; i++)
                if (mac[i] != Mac[i]) return false;
            return true;
        }

        /// <summary>
        /// Broadcasts the device info to every device of the network (255.255.255.255), which
        /// reaches the requester whatever subnet it is in.
        /// </summary>
        private void SendDeviceInfo()
        {
            if (_disposed || Silent)
                return;

            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            WriteHeader(writer, LayerGlobal, DeviceInfoAnswer);
            writer.Write(HardwareType == 0 ? KindDeviceInfo : KindSymplDeviceInfo);
            var name = Encoding.UTF8.GetBytes(Name ?? string.Empty);
            writer.Write((ushort) name.Length);
            writer.Write(name);
            writer.Write(DeviceType);
            writer.Write((byte) 0); // device group
            writer.Write((byte) 0); // routing mode
            writer.Write(Address.GetAddressBytes());
            writer.Write(SubnetMask.GetAddressBytes());
            writer.Write(Mac);
            writer.Write(new byte[4]); // connected to: ip
            writer.Write(new byte[6]); //               mac
            writer.Write((ushort) 0);  //               device type
            writer.Write((byte) 0);    // device group id
            writer.Write((byte) 0);    // password types
            writer.Write((byte) 0);
            WriteVersion(writer, 1, 0, 0); // hardware
            WriteVersion(writer, 1, 2, 3); // software
            WriteVersion(writer, 2, 0, 0); // ENet
            writer.Write(new byte[64]);
            if (HardwareType != 0)
                writer.Write(HardwareType);
            writer.Flush();
            try
            {
                _socket.SendTo(stream.ToArray(), new IPEndPoint(IPAddress.Broadcast, ENetPort));
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private static void WriteVersion(BinaryWriter writer, byte major, byte minor, ushort build)
        {
            writer.Write(major);
            writer.Write(minor);
            writer.Write(build);
        }

        private void OnLog(string text)
        {
            Log?.Invoke(this, text);
        }
    }
}
