// Command line of the ENet controller stand-in:
//   mono ENetControllerStandIn.exe --address A.B.C.D --mask M.M.M.M [--mac 02:00:00:00:00:01]
//        [--name Controller] [--type 6] [--netns /var/run/netns/NAME]
//        [--hardware-type N] [--dali-line LINE:ADDRESS[,ADDRESS...]] [--modbus-slave PORT:ADDRESS]
//        [--rdm-fixture PORT:MANUFACTURER:DEVICE]
// It runs until stopped (Ctrl+C) and prints what it receives.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace ENetControllerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string Get(string key, string fallback)
            {
                var i = Array.IndexOf(args, key);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var address = Get("--address", null);
            var mask = Get("--mask", null);
            if (address == null || mask == null)
            {
                Console.Error.WriteLine("usage: ENetControllerStandIn --address IP --mask MASK [--mac XX:XX:XX:XX:XX:XX] [--name NAME] [--type N] [--netns PATH]" + ControllerStandIn.SymplNodeUsage);
                return 2;
            }

            var mac = Get("--mac", "02:00:00:00:00:01").Split(':').Select(b => Convert.ToByte(b, 16)).ToArray();
            using (var standIn = new ControllerStandIn(IPAddress.Parse(address), IPAddress.Parse(mask), mac, Get("--name", "Controller"),
                       ushort.Parse(Get("--type", "6")), Get("--netns", null)))
            {
                standIn.ApplySymplNodeOptions(args);
                standIn.Log += (sender, text) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
                Console.WriteLine("ENet controller stand-in " + standIn.Name + " at " + address + " running.");
                var node = new ArtNetNodeStandIn(IPAddress.Parse(address), standIn.Name, standIn.Name, Get("--netns", null));
                node.Log += (sender, text) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
                node.Dispose();
            }

            return 0;
        }
    }
}
