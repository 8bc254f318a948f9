// Part of the ENet controller stand-in: opens a socket inside a Linux network namespace, so that
// the stand-in has an address of its own on this machine while running in the caller's process.
using System;
using System.IO;
using System.Runtime.InteropServices;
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
