using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace SympholightCore.Utils
{
    /// <summary>
    /// Shares one UDP socket per local port among the workflow blocks that send or receive UDP:
    /// the first block asking for a port opens it, the last one releasing it closes it. Dispose
    /// closes every socket still open.
    /// </summary>
    internal sealed class UdpClientManager : IDisposable
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<int, KeyValuePair<UdpClient, int>> clients = new Dictionary<int, KeyValuePair<UdpClient, int>>();
        private bool disposed;

        /// <summary>
        /// The socket bound to the local port (0: a socket of its own on any free port, not shared).
        /// Each call must be matched by one ReleaseClient.
        /// </summary>
        public UdpClient GetClient(int localPort)
        {
            lock (this.syncRoot)
            {
                if (this.disposed)
                {
                    throw new ObjectDisposedException(nameof(UdpClientManager));
                }

                if (localPort == 0)
                {
                    return new UdpClient(0) { EnableBroadcast = true };
                }

                if (!this.clients.TryGetValue(localPort, out var entry))
                {
                    var client = new UdpClient { EnableBroadcast = true };
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    client.Client.Bind(new IPEndPoint(IPAddress.Any, localPort));
                    entry = new KeyValuePair<UdpClient, int>(client, 0);
                }

                this.clients[localPort] = new KeyValuePair<UdpClient, int>(entry.Key, entry.Value + 1);
                return entry.Key;
            }
        }

        public void ReleaseClient(int localPort, UdpClient client)
        {
            lock (this.syncRoot)
            {
                if (localPort == 0 || !this.clients.TryGetValue(localPort, out var entry) || entry.Key != client)
                {
                    client?.Close();
                    return;
                }

                if (entry.Value <= 1)
                {
                    this.clients.Remove(localPort);
                    entry.Key.Close();
                }
                else
                {
                    this.clients[localPort] = new KeyValuePair<UdpClient, int>(entry.Key, entry.Value - 1);
                }
            }
        }

        public void Dispose()
        {
            lock (this.syncRoot)
            {
                this.disposed = true;
                foreach (var entry in this.clients.Values)
                {
                    entry.Key.Close();
                }

                this.clients.Clear();
            }
        }
    }
}
