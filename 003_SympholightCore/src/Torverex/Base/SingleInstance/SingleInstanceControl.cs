using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Base.SingleInstance
{
    /// <summary>
    /// The running instance listens on a loopback port and writes the port into a file named after
    /// the instance in the temp directory. A later start reads the file, connects and sends its
    /// command line (arguments joined by spaces, an argument holding a space in quotes). When the
    /// file is missing or nobody answers on the port, the process becomes the running instance.
    /// </summary>
    public sealed class SingleInstanceControl : ISingleInstanceControl, IDisposable
    {
        private TcpListener listener;
        private string portFile;

        public event EventHandler<ValueEventArgs<string>> NewCommandArgsReady;

        public bool RegisterInstance(string name, string[] args)
        {
            this.portFile = Path.Combine(Path.GetTempPath(), (string.IsNullOrEmpty(name) ? "Sympholight" : name) + "." + Environment.UserName + ".instance");
            string commandLine = string.Join(" ", (args ?? new string[0]).Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
            if (TrySend(commandLine))
            {
                return false;
            }

            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            File.WriteAllText(this.portFile, ((IPEndPoint)this.listener.LocalEndpoint).Port.ToString());
            new Thread(Listen) { IsBackground = true, Name = "Single instance" }.Start(this.listener);
            return true;
        }

        public void Dispose()
        {
            if (this.listener != null)
            {
                this.listener.Stop();
                this.listener = null;
                try
                {
                    File.Delete(this.portFile);
                }
                catch (Exception)
                {
                }
            }
        }

        private bool TrySend(string commandLine)
        {
            try
            {
                if (!File.Exists(this.portFile) || !int.TryParse(File.ReadAllText(this.portFile), out var port))
                {
                    return false;
                }

                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    byte[] data = Encoding.UTF8.GetBytes(commandLine);
                    client.GetStream().Write(data, 0, data.Length);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Listen(object state)
        {
            var current = (TcpListener)state;
            while (true)
            {
                try
                {
                    using (var client = current.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    {
                        NewCommandArgsReady?.Invoke(this, new ValueEventArgs<string>(reader.ReadToEnd()));
                    }
                }
                catch (Exception)
                {
                    if (this.listener != current)
                    {
                        return;
                    }
                }
            }
        }
    }
}
