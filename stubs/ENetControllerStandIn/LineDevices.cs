// Part of the ENet controller stand-in: the devices behind its lines, as plain stand-ins that
// answer what the program sends. RDM fixtures on the DMX ports answer discovery (unique branch,
// mute, un-mute) and GET/SET of labels and DMX start address; DALI ballasts on the DALI lines
// take arc power levels and answer queries; Modbus slaves on the serial ports answer register
// reads (RTU, functions 3, 4 and 6). The controller answers every RDM and DALI request with what
// its line received: an answer, nothing, or a collision when several devices answered; it counts
// and prints the RDM requests of each DMX port. Input
// devices on the DALI lines send event messages (SendDaliInputEvent), passed on unasked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ENetControllerStandIn
{
    /// <summary>An RDM fixture on a DMX port.</summary>
    public sealed class RdmFixtureStandIn
    {
        public RdmFixtureStandIn(ushort manufacturerId, uint deviceId)
        {
            ManufacturerId = manufacturerId;
            DeviceId = deviceId;
        }

        public ushort ManufacturerId { get; }
        public uint DeviceId { get; }
        public ulong UniqueId => (ulong) ManufacturerId << 32 | DeviceId;
        public string Label { get; set; } = "";
        public string ManufacturerLabel { get; set; } = "";
        public ushort StartAddress { get; set; } = 1;
        public bool Muted { get; set; }
        /// <summary>The reset type of the last RESET_DEVICE received; null before any.</summary>
        public byte? LastReset { get; set; }
        /// <summary>The scene of the last CAPTURE_PRESET received; null before any.</summary>
        public ushort? CapturedScene { get; set; }
        /// <summary>The scene of the last PRESET_PLAYBACK received; null before any.</summary>
        public ushort? PlayedScene { get; set; }
        /// <summary>The self test running (PERFORM_SELFTEST; 0: none); a test runs until the next one is set.</summary>
        public byte SelfTest { get; set; }
        /// <summary>The count of RDM messages with a wrong checksum that COMMS_STATUS reports; a SET clears it.</summary>
        public ushort ChecksumFails { get; set; }
        /// <summary>The status messages (status type, status message id) the next STATUS_MESSAGES GET reports; the GET takes them off the queue.</summary>
        public List<KeyValuePair<byte, ushort>> StatusMessages { get; } = new List<KeyValuePair<byte, ushort>>();
        /// <summary>The names of the lock states 1..n (LOCK_STATE, E1.37-1; none: no lock); a SET with LockPin changes LockState.</summary>
        public List<string> LockStates { get; } = new List<string>();
        public byte LockState { get; set; }
        public ushort LockPin { get; set; }
        /// <summary>The sensors (recorded value support, description) DEVICE_INFO counts and SENSOR_DEFINITION reports.</summary>
        public List<KeyValuePair<byte, string>> Sensors { get; } = new List<KeyValuePair<byte, string>>();
        /// <summary>The sensor number of the last RECORD_SENSORS received (0xFF: all); null before any.</summary>
        public byte? RecordedSensor { get; set; }
    }

    /// <summary>A DALI ballast on a DALI line (short address 255: none).</summary>
    public sealed class DaliBallastStandIn
    {
        private static readonly Random Random = new Random();

        public DaliBallastStandIn(byte shortAddress)
        {
            ShortAddress = shortAddress;
        }

        public byte ShortAddress { get; set; }
        public byte Level { get; set; }
        public ushort Groups { get; set; }
        public uint RandomAddress { get; set; } = 0xFFFFFF;
        internal bool Initialised { get; set; }
        internal bool Withdrawn { get; set; }
        internal byte Dtr0 { get; set; }

        internal void Randomise()
        {
            lock (Random) RandomAddress = (uint) Random.Next(0, 0xFFFFFF);
        }
    }

    /// <summary>A DALI forward frame the stand-in received.</summary>
    public sealed class ReceivedDaliFrame
    {
        public int Line { get; set; }
        public int BitCount { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>A Modbus slave on a serial port.</summary>
    public sealed class ModbusSlaveStandIn
    {
        public ModbusSlaveStandIn(byte address)
        {
            Address = address;
        }

        public byte Address { get; }
        public Dictionary<ushort, ushort> HoldingRegisters { get; } = new Dictionary<ushort, ushort>();
        public Dictionary<ushort, ushort> InputRegisters { get; } = new Dictionary<ushort, ushort>();
    }

    public sealed partial class ControllerStandIn
    {
        private const ushort LayerDali = 6, LayerSerial = 7, RdmData = 2, DaliFrame = 1, SerialData = 1;
        private const byte StatusAnswer = 0, StatusNoAnswer = 1, StatusCollision = 2;
        private readonly List<ReceivedDaliFrame> _daliFrames = new List<ReceivedDaliFrame>();
        private readonly Dictionary<int, int> _rdmRequests = new Dictionary<int, int>();

        /// <summary>The RDM fixtures by DMX port.</summary>
        public Dictionary<int, List<RdmFixtureStandIn>> RdmPorts { get; } = new Dictionary<int, List<RdmFixtureStandIn>>();

        /// <summary>The DALI ballasts by line.</summary>
        public Dictionary<int, List<DaliBallastStandIn>> DaliLines { get; } = new Dictionary<int, List<DaliBallastStandIn>>();

        /// <summary>The Modbus slaves by serial port.</summary>
        public Dictionary<int, List<ModbusSlaveStandIn>> SerialPorts { get; } = new Dictionary<int, List<ModbusSlaveStandIn>>();

        public IReadOnlyList<ReceivedDaliFrame> DaliFrames
        {
            get { lock (_sync) return _daliFrames.ToArray(); }
        }

        /// <summary>The count of RDM requests received on a DMX port.</summary>
        public int RdmRequestCount(int port)
        {
            lock (_sync) return _rdmRequests.TryGetValue(port, out var count) ? count : 0;
        }

        /// <summary>
        /// An input device on a DALI line (a push button, an occupancy sensor, ...) sends an event
        /// message: the 24-bit forward frame naming the device by its short address and the instance
        /// by its type, and the 10 bits of event information. The controller passes it on to the
        /// program that last asked who is there; false when none has asked yet.
        /// </summary>
        public bool SendDaliInputEvent(int line, byte shortAddress, byte instanceType, ushort eventInfo)
        {
            var requester = _requester;
            if (requester == null)
                return false;

            var frame = new[] { (byte) ((shortAddress & 0x3F) << 1), (byte) ((instanceType & 0x1F) << 2 | (eventInfo >> 8 & 0x03)), (byte) eventInfo };
            Reply(requester, LayerDali, DaliFrame, w =>
            {
                w.Write(new byte[6]); // target: the program
                w.Write((byte) line);
                w.Write((byte) 24);
                w.Write((byte) 0);    // send twice
                w.Write((byte) 0);    // priority
                w.Write(StatusAnswer);
                w.Write((byte) frame.Length);
                w.Write(frame);
            });
            return true;
        }

        private void HandleLine(ushort layer1, ushort layer2, BinaryReader reader, IPEndPoint sender)
        {
            if (layer1 == LayerDmx && layer2 == RdmData && IsForMe(reader.ReadBytes(6)))
            {
                var port = reader.ReadByte();
                reader.ReadByte(); // status
                var request = reader.ReadBytes(reader.ReadUInt16());
                byte status;
                byte[] answer;
                lock (_sync)
                {
                    _rdmRequests[port] = RdmRequestCount(port) + 1;
                    status = AnswerRdm(port, request, out answer);
                }
                OnLog("RDM port " + port + " request " + BitConverter.ToString(request));
                Reply(sender, LayerDmx, RdmData, w =>
                {
                    w.Write(new byte[6]);
                    w.Write(port);
                    w.Write(status);
                    w.Write((ushort) answer.Length);
                    w.Write(answer);
                });
            }
            else if (layer1 == LayerDali && layer2 == DaliFrame && IsForMe(reader.ReadBytes(6)))
            {
                var line = reader.ReadByte();
                var bitCount = reader.ReadByte();
                var sendTwice = reader.ReadByte();
                var priority = reader.ReadByte();
                reader.ReadByte(); // status
                var data = reader.ReadBytes(reader.ReadByte());
                byte status;
                byte[] answer;
                lock (_sync)
                {
                    _daliFrames.Add(new ReceivedDaliFrame { Line = line, BitCount = bitCount, Data = data });
                    status = AnswerDali(line, bitCount, data, out answer);
                }
                OnLog("DALI line " + line + " frame " + BitConverter.ToString(data));
                Reply(sender, LayerDali, DaliFrame, w =>
                {
                    w.Write(new byte[6]);
                    w.Write(line);
                    w.Write((byte) 8);
                    w.Write(sendTwice);
                    w.Write(priority);
                    w.Write(status);
                    w.Write((byte) answer.Length);
                    w.Write(answer);
                });
            }
            else if (layer1 == LayerSerial && layer2 == SerialData && IsForMe(reader.ReadBytes(6)))
            {
                var port = reader.ReadByte();
                var request = reader.ReadBytes(reader.ReadUInt16());
                byte[] answer;
                lock (_sync) answer = AnswerModbus(port, request);
                OnLog("serial port " + port + " request " + BitConverter.ToString(request) + (answer == null ? ", no answer" : ""));
                if (answer == null)
                    return;
                Reply(sender, LayerSerial, SerialData, w =>
                {
                    w.Write(new byte[6]);
                    w.Write(port);
                    w.Write((ushort) answer.Length);
                    w.Write(answer);
                });
            }
        }

        private void Reply(IPEndPoint to, ushort layer1, ushort layer2, Action<BinaryWriter> payload, uint sequence = 0, ushort index = 0, ushort count = 1)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            WriteHeader(writer, layer1, layer2, sequence, index, count);
            payload(writer);
            writer.Flush();
            try
            {
                _socket.SendTo(stream.ToArray(), to);
            }
            catch (ObjectDisposedException) { }
        }

        // RDM (E1.20)

        private byte AnswerRdm(int port, byte[] request, out byte[] answer)
        {
            answer = new byte[0];
            if (request.Length < 26 || request[0] != 0xCC || request[1] != 0x01 || request.Length < request[2] + 2)
                return StatusNoAnswer;
            if (!RdmPorts.TryGetValue(port, out var fixtures))
                return StatusNoAnswer;

            var destination = ReadUid(request, 3);
            var commandClass = request[20];
            var pid = (ushort) (request[21] << 8 | request[22]);
            var data = request.Skip(24).Take(request[23]).ToArray();
            var isBroadcast = (destination & 0xFFFFFFFF) == 0xFFFFFFFF && ((destination >> 32) == 0xFFFF || fixtures.Any(f => f.ManufacturerId == destination >> 32));

            if (commandClass == 0x10 && pid == 0x0001)
            {
                var lower = ReadUid(data, 0);
                var upper = ReadUid(data, 6);
                var answering = fixtures.Where(f => !f.Muted && f.UniqueId >= lower && f.UniqueId <= upper).ToArray();
                if (answering.Length == 0)
                    return StatusNoAnswer;
                if (answering.Length > 1)
                    return StatusCollision;
                answer = DiscoveryAnswer(answering[0].UniqueId);
                return StatusAnswer;
            }

            var addressed = fixtures.Where(f => f.UniqueId == destination || (isBroadcast && (destination >> 32 == 0xFFFF || f.ManufacturerId == destination >> 32))).ToArray();
            if (commandClass == 0x10 && (pid == 0x0002 || pid == 0x0003))
            {
                foreach (var fixture in addressed)
                    fixture.Muted = pid == 0x0002;
                if (isBroadcast || addressed.Length != 1)
                    return StatusNoAnswer;
                answer = RdmResponse(request, addressed[0], 0x00, new byte[2]);
                return StatusAnswer;
            }

            if (addressed.Length != 1 || isBroadcast)
            {
                if (commandClass == 0x30)
                    foreach (var fixture in addressed)
                        Set(fixture, pid, data);
                return StatusNoAnswer;
            }

            var target = addressed[0];
            if (commandClass == 0x20)
            {
                var value = Get(target, pid, data);
                answer = value == null ? RdmResponse(request, target, 0x02, new byte[2]) : RdmResponse(request, target, 0x00, value);
                return StatusAnswer;
            }

            if (commandClass == 0x30)
            {
                answer = RdmResponse(request, target, Set(target, pid, data) ? (byte) 0x00 : (byte) 0x02, new byte[0]);
                return StatusAnswer;
            }

            return StatusNoAnswer;
        }

        private static byte[] Get(RdmFixtureStandIn fixture, ushort pid, byte[] data)
        {
            switch (pid)
            {
                case 0x0060: return new byte[18].Concat(new[] { (byte) fixture.Sensors.Count }).ToArray();
                case 0x0200 when data.Length == 1 && data[0] < fixture.Sensors.Count:
                    var sensor = fixture.Sensors[data[0]];
                    return new byte[] { data[0], 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, sensor.Key }.Concat(Encoding.ASCII.GetBytes(sensor.Value)).ToArray();
                case 0x0641 when fixture.LockStates.Count > 0: return new[] { fixture.LockState, (byte) fixture.LockStates.Count };
                case 0x0642 when data.Length == 1 && data[0] >= 1 && data[0] <= fixture.LockStates.Count:
                    return new[] { data[0] }.Concat(Encoding.ASCII.GetBytes(fixture.LockStates[data[0] - 1])).ToArray();
                case 0x0081: return Encoding.ASCII.GetBytes(fixture.ManufacturerLabel);
                case 0x0082: return Encoding.ASCII.GetBytes(fixture.Label);
                case 0x00F0: return new[] { (byte) (fixture.StartAddress >> 8), (byte) fixture.StartAddress };
                case 0x0015: return new byte[] { 0, 0, 0, 0, (byte) (fixture.ChecksumFails >> 8), (byte) fixture.ChecksumFails };
                case 0x1020: return new[] { (byte) (fixture.SelfTest == 0 ? 0 : 1) };
                case 0x0030:
                    var messages = fixture.StatusMessages.SelectMany(m => new byte[] { 0, 0, m.Key, (byte) (m.Value >> 8), (byte) m.Value, 0, 0, 0, 0 }).ToArray();
                    fixture.StatusMessages.Clear();
                    return messages;
                default: return null;
            }
        }

        private static bool Set(RdmFixtureStandIn fixture, ushort pid, byte[] data)
        {
            if (pid == 0x00F0 && data.Length == 2)
                fixture.StartAddress = (ushort) (data[0] << 8 | data[1]);
            else if (pid == 0x0082)
                fixture.Label = Encoding.ASCII.GetString(data);
            else if (pid == 0x1001 && data.Length == 1 && (data[0] == 0x01 || data[0] == 0xFF))
                fixture.LastReset = data[0];
            else if (pid == 0x1030 && data.Length == 8)
                fixture.CapturedScene = (ushort) (data[0] << 8 | data[1]);
            else if (pid == 0x0015 && data.Length == 0)
                fixture.ChecksumFails = 0;
            else if (pid == 0x1020 && data.Length == 1)
                fixture.SelfTest = data[0];
            else if (pid == 0x0641 && data.Length == 3 && (data[0] << 8 | data[1]) == fixture.LockPin && data[2] <= fixture.LockStates.Count)
                fixture.LockState = data[2];
            else if (pid == 0x0202 && data.Length == 1 && (data[0] == 0xFF || data[0] < fixture.Sensors.Count))
                fixture.RecordedSensor = data[0];
            else if (pid == 0x1031 && data.Length == 3)
                fixture.PlayedScene = (ushort) (data[0] << 8 | data[1]);
            else
                return false;
            return true;
        }

        private static byte[] RdmResponse(byte[] request, RdmFixtureStandIn fixture, byte responseType, byte[] data)
        {
            var length = 24 + data.Length;
            var packet = new byte[length + 2];
            packet[0] = 0xCC;
            packet[1] = 0x01;
            packet[2] = (byte) length;
            Array.Copy(request, 9, packet, 3, 6); // to the sender
            WriteUid(packet, 9, fixture.UniqueId);
            packet[15] = request[15];
            packet[16] = responseType;
            packet[18] = request[18];
            packet[19] = request[19];
            packet[20] = (byte) (request[20] + 1);
            packet[21] = request[21];
            packet[22] = request[22];
            packet[23] = (byte) data.Length;
            Array.Copy(data, 0, packet, 24, data.Length);
            var sum = packet.Take(length).Sum(b => b);
            packet[length] = (byte) (sum >> 8);
            packet[length + 1] = (byte) sum;
            return packet;
        }

        private static byte[] DiscoveryAnswer(ulong uid)
        {
            var answer = new List<byte> { 0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xFE, 0xAA };
            var bytes = new byte[6];
            WriteUid(bytes, 0, uid);
            var sum = 0;
            foreach (var b in bytes)
            {
                answer.Add((byte) (b | 0xAA));
                answer.Add((byte) (b | 0x55));
                sum += (b | 0xAA) + (b | 0x55);
            }
            answer.AddRange(new[] { (byte) ((sum >> 8) | 0xAA), (byte) ((sum >> 8) | 0x55), (byte) ((sum & 0xFF) | 0xAA), (byte) ((sum & 0xFF) | 0x55) });
            return answer.ToArray();
        }

        private static ulong ReadUid(byte[] data, int offset)
        {
            ulong uid = 0;
            for (var i = 0; i < 6; i++)
                uid = uid << 8 | data[offset + i];
            return uid;
        }

        private static void WriteUid(byte[] data, int offset, ulong uid)
        {
            for (var i = 0; i < 6; i++)
                data[offset + i] = (byte) (uid >> (40 - 8 * i));
        }

        // DALI (IEC 62386): 16 bit forward frames, 8 bit backward frames

        private byte AnswerDali(int line, int bitCount, byte[] data, out byte[] answer)
        {
            answer = new byte[0];
            if (bitCount != 16 || data.Length < 2 || !DaliLines.TryGetValue(line, out var ballasts))
                return StatusNoAnswer;

            var address = data[0];
            if (address >= 0xA1 && address <= 0xCB && (address & 1) == 1)
                return AnswerDaliSpecial(ballasts, address, data[1], out answer);

            IEnumerable<DaliBallastStandIn> addressed;
            if ((address & 0x80) == 0)
                addressed = ballasts.Where(b => b.ShortAddress == (address >> 1 & 0x3F));
            else if ((address & 0xE0) == 0x80)
                addressed = ballasts.Where(b => (b.Groups & (1 << (address >> 1 & 0x0F))) != 0);
            else if ((address & 0xFE) == 0xFE)
                addressed = ballasts;
            else
                return StatusNoAnswer; // special commands are not taken

            var targets = addressed.ToArray();
            if ((address & 1) == 0)
            {
                if (data[1] != 0xFF)
                    foreach (var ballast in targets)
                        ballast.Level = data[1];
                return StatusNoAnswer;
            }

            var command = data[1];
            switch (command)
            {
                case 0x00: // off
                    foreach (var ballast in targets) ballast.Level = 0;
                    return StatusNoAnswer;
                case 0x05: // recall max level
                    foreach (var ballast in targets) ballast.Level = 254;
                    return StatusNoAnswer;
            }

            if (command >= 0x60 && command <= 0x6F) // add to group
            {
                foreach (var ballast in targets) ballast.Groups |= (ushort) (1 << (command & 0x0F));
                return StatusNoAnswer;
            }

            if (command < 0x90 || targets.Length == 0)
                return StatusNoAnswer;
            if (targets.Length > 1)
                return StatusCollision;

            var target = targets[0];
            byte value;
            switch (command)
            {
                case 0x90: value = (byte) (target.Level > 0 ? 0x04 : 0x00); break; // status: lamp on
                case 0x91: value = 0xFF; break;                                    // control gear present
                case 0x99: value = 6; break;                                       // device type: LED
                case 0xA0: value = target.Level; break;                            // actual level
                case 0xC0: value = (byte) target.Groups; break;                    // groups 0-7
                case 0xC1: value = (byte) (target.Groups >> 8); break;             // groups 8-15
                default: return StatusNoAnswer;
            }

            answer = new[] { value };
            return StatusAnswer;
        }

        // DALI special commands: addressing with random addresses (IEC 62386-102)
        private uint _search = 0xFFFFFF;

        private byte AnswerDaliSpecial(List<DaliBallastStandIn> ballasts, byte command, byte data, out byte[] answer)
        {
            answer = new byte[0];
            var selected = ballasts.Where(b => b.Initialised && !b.Withdrawn).ToArray();
            switch (command)
            {
                case 0xA1: // terminate
                    foreach (var ballast in ballasts) { ballast.Initialised = false; ballast.Withdrawn = false; }
                    break;
                case 0xA3: // DTR0
                    foreach (var ballast in ballasts) ballast.Dtr0 = data;
                    break;
                case 0xA5: // initialise: 0 all, 255 without short address, else the one of address data >> 1
                    foreach (var ballast in ballasts)
                    {
                        ballast.Initialised = data == 0 || (data == 0xFF && ballast.ShortAddress == 255) || (data & 1) == 1 && ballast.ShortAddress == data >> 1;
                        ballast.Withdrawn = false;
                    }
                    break;
                case 0xA7: // randomise
                    foreach (var ballast in selected) ballast.Randomise();
                    break;
                case 0xA9: // compare
                    var yes = selected.Count(b => b.RandomAddress <= _search);
                    if (yes == 0) return StatusNoAnswer;
                    if (yes > 1) return StatusCollision;
                    answer = new byte[] { 0xFF };
                    return StatusAnswer;
                case 0xAB: // withdraw
                    foreach (var ballast in selected.Where(b => b.RandomAddress == _search)) ballast.Withdrawn = true;
                    break;
                case 0xB1: _search = (_search & 0x00FFFF) | (uint) data << 16; break;
                case 0xB3: _search = (_search & 0xFF00FF) | (uint) data << 8; break;
                case 0xB5: _search = (_search & 0xFFFF00) | data; break;
                case 0xB7: // program short address
                    foreach (var ballast in selected.Where(b => b.RandomAddress == _search))
                        ballast.ShortAddress = data == 0xFF ? (byte) 255 : (byte) (data >> 1 & 0x3F);
                    break;
                case 0xB9: // verify short address
                    if (!selected.Any(b => b.ShortAddress == (data >> 1 & 0x3F))) return StatusNoAnswer;
                    answer = new byte[] { 0xFF };
                    return StatusAnswer;
            }

            return StatusNoAnswer;
        }

        // Modbus RTU

        private byte[] AnswerModbus(int port, byte[] request)
        {
            if (request.Length < 8 || !SerialPorts.TryGetValue(port, out var slaves) || Crc(request, request.Length - 2) != (request[request.Length - 2] | request[request.Length - 1] << 8))
                return null;

            var slave = slaves.FirstOrDefault(s => s.Address == request[0]);
            if (slave == null)
                return null;

            var function = request[1];
            var start = (ushort) (request[2] << 8 | request[3]);
            var value = (ushort) (request[4] << 8 | request[5]);
            var response = new List<byte> { slave.Address, function };
            if (function == 3 || function == 4)
            {
                var registers = function == 3 ? slave.HoldingRegisters : slave.InputRegisters;
                response.Add((byte) (value * 2));
                for (var i = 0; i < value; i++)
                {
                    registers.TryGetValue((ushort) (start + i), out var register);
                    response.Add((byte) (register >> 8));
                    response.Add((byte) register);
                }
            }
            else if (function == 6)
            {
                slave.HoldingRegisters[start] = value;
                response.AddRange(request.Skip(2).Take(4));
            }
            else
            {
                response[1] = (byte) (function | 0x80);
                response.Add(1); // illegal function
            }

            var crc = Crc(response.ToArray(), response.Count);
            response.Add((byte) crc);
            response.Add((byte) (crc >> 8));
            return response.ToArray();
        }

        private static int Crc(byte[] data, int length)
        {
            var crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }
}
