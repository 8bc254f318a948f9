/*
 * Serializes a persistent synchronization model once and holds it as numbered packets of at most
 * 1200 bytes, so that each packet can be looked up by its index and sent on its own; Receivers
 * keeps a set of instance ids, each mapped to itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Torverex.Base.Utils;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Management.Model.DataSynchronization;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.CooperativeRendering
{
    internal class ReplicaPacketBuffer
    {
        private readonly Dictionary<int, byte[]> packets;
        private byte[] bytes;
        private int packetCount;
        private int byteCount;
        internal Dictionary<Guid, Guid> Receivers = new Dictionary<Guid, Guid>();

        internal ReplicaPacketBuffer(PersistentSynchronizationModel model, SynchronizationModelManager manager)
        {
            packets = new Dictionary<int, byte[]>();
            MemoryStream memoryStream = new MemoryStream();
            manager.SerializePersistentSynchronizationModel(model, memoryStream);
            SplitIntoPackets(ToArray(memoryStream));
        }

        internal byte[] Bytes { get => bytes; private set => bytes = value; }
        internal int PacketCount { get => packetCount; private set => packetCount = value; }
        internal int ByteCount { get => byteCount; private set => byteCount = value; }

        /// <summary>
        /// Indices run from 0 to PacketCount - 1; any other index returns false with a null array.
        /// </summary>
        internal bool TryGetPacket(int segment, out byte[] data)
        {
            return packets.TryGetValue(segment, out data);
        }

        private static byte[] ToArray(MemoryStream buffer)
        {
            return buffer.ToArray();
        }

        private void SplitIntoPackets(byte[] buffer)
        {
            // Ceiling division: 2500 bytes gives 2 + 1 = 3 packets with a 100-byte last packet,
            // while 2400 bytes gives 2 full packets. An empty model yields no packets and a
            // PacketCount of 0.
            int num = buffer.Length / 1200 + ((buffer.Length % 1200 == 0) ? 0 : 1);
            int num2 = (buffer.Length % 1200 == 0) ? 1200 : buffer.Length % 1200;
            for (int i = 0; i < num; i++)
            {
                byte[] array = new byte[(i == num - 1) ? num2 : 1200];
                System.Buffer.BlockCopy(buffer, i * 1200, array, 0, array.Length);
                packets.Add(i, array);
            }

            PacketCount = num;
            ByteCount = buffer.Length;
            // Bytes keeps the whole serialized model, and ByteCount is its length.
            Bytes = buffer;
        }

    }
}
