// Part of the ENet controller stand-in: taking the file and firmware uploads of the program. The
// program sends an upload as ENet2 device messages (layer 1 device, layer 2 3), one part of up to
// 1 KiB each, the header's sequence numbering the upload and its index and count placing the
// part; every part carries the target's hardware address, the firmware flag, the run level, the
// clear-file-system flag, the file's length, name and version. The stand-in answers each part
// (layer 2 4, the part's header repeated, no payload) and, once all parts are in, records the
// file and prints it (`file NAME received, N bytes, runlevel R` or `firmware NAME received, N
// bytes`). The layer 2 numbers and the part size are this tree's own.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ENetControllerStandIn
{
    /// <summary>A file or firmware image the stand-in received whole.</summary>
    public sealed class ReceivedUpload
    {
        public string FileName { get; set; }
        public string Version { get; set; }
        public bool IsFirmware { get; set; }
        public string Runlevel { get; set; }
        public bool ClearFileSystem { get; set; }
        public byte[] Data { get; set; }
    }

    public sealed partial class ControllerStandIn
    {
        private const ushort FileUploadPart = 3, FileUploadAnswer = 4;
        private static readonly string[] RunlevelNames = { "Unknown", "Bootloader", "Operational", "Testmode", "Mixed" };
        private readonly Dictionary<uint, byte[][]> _uploadParts = new Dictionary<uint, byte[][]>();
        private readonly List<ReceivedUpload> _uploads = new List<ReceivedUpload>();

        public IReadOnlyList<ReceivedUpload> Uploads
        {
            get { lock (_sync) return _uploads.ToArray(); }
        }

        private void HandleFileUpload(byte[] buffer, int length, IPEndPoint sender)
        {
            var reader = new BinaryReader(new MemoryStream(buffer, 0, length));
            reader.BaseStream.Position = 10;
            var upload = reader.ReadUInt32();
            var index = reader.ReadUInt16();
            var count = reader.ReadUInt16();
            if (!IsForMe(reader.ReadBytes(6)))
                return;
            var received = new ReceivedUpload { IsFirmware = reader.ReadBoolean() };
            var runlevel = reader.ReadByte();
            received.Runlevel = runlevel < RunlevelNames.Length ? RunlevelNames[runlevel] : runlevel.ToString();
            received.ClearFileSystem = reader.ReadBoolean();
            reader.ReadUInt32(); // length of the whole file
            received.FileName = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
            received.Version = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
            var data = reader.ReadBytes(reader.ReadUInt16());

            var complete = false;
            lock (_sync)
            {
                // A part sent again (its answer was lost) is taken once; the numbers of the
                // program's uploads do not repeat.
                if (!_uploadParts.TryGetValue(upload, out var parts))
                    _uploadParts[upload] = parts = new byte[count][];
                if (parts[index] == null)
                {
                    parts[index] = data;
                    complete = parts.All(p => p != null);
                    if (complete)
                    {
                        received.Data = parts.SelectMany(p => p).ToArray();
                        _uploads.Add(received);
                    }
                }
            }

            Reply(sender, LayerDevice, FileUploadAnswer, writer => { }, upload, index, count);

            if (complete)
                OnLog(received.IsFirmware
                    ? "firmware " + received.FileName + " received, " + received.Data.Length + " bytes"
                    : "file " + received.FileName + " received, " + received.Data.Length + " bytes, runlevel " + received.Runlevel + ", version " + received.Version);
        }
    }
}
