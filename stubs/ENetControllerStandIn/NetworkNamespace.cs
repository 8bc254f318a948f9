// Part of the ENet controller stand-in: opens a socket inside a Linux network namespace, so that
// the stand-in has an address of its own on this machine while running in the caller's process.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace ENetControllerStandIn
{
    internal static class NetworkNamespace
    {
        private const int CloneNewNet = 0x40000000;

        [DllImport("libc", SetLastError = true)]
        private static extern int setns(int fd, int nstype);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int setsockopt(int socket, int level, int optionName, byte[] optionValue, int optionLength);

        /// <summary>
        /// Limits the socket to the adapter that holds the address (SO_BINDTODEVICE), in the
        /// namespace of the calling thread.
        /// </summary>
        public static void BindToAdapter(Socket socket, IPAddress address)
        {
            var adapter = NetworkInterface.GetAllNetworkInterfaces().First(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.Equals(address)));
            var name = Encoding.ASCII.GetBytes(adapter.Name + "\0");
            if (setsockopt(socket.Handle.ToInt32(), 1, 25, name, name.Length) != 0)
                throw new IOException("cannot bind to " + adapter.Name);
        }

        /// <summary>
        /// Runs create on a thread that has entered the namespace; what it creates (a socket)
        /// stays in that namespace.
        /// </summary>
        public static T Run<T>(string namespacePath, Func<T> create)
        {
            T result = default(T);
            Exception error = null;
            var thread = new Thread(() =>
            {
                var fd = open(namespacePath, 0);
                if (fd < 0) { error = new IOException("cannot open " + namespacePath); return; }
                try
                {
                    if (setns(fd, CloneNewNet) != 0) { error = new IOException("cannot enter " + namespacePath); return; }
                    result = create();
                }
                catch (Exception ex) { error = ex; }
                finally { close(fd); }
                // The thread ends here, so nothing else runs in the namespace.
            });
            thread.Start();
            thread.Join();
            if (error != null) throw error;
            return result;
        }
    }
}
