using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ENetControllerStandIn;

namespace Sympholight.Tests.Devices
{
    /// <summary>
    /// A network namespace for the controller stand-in and a veth pair that joins it to this
    /// machine, addressed from the range in standin-network.settings; removed on dispose.
    /// </summary>
    internal sealed class StandInNetwork : IDisposable
    {
        private static int counter;
        private readonly string _namespace;
        private readonly string _hostInterface;

        public StandInNetwork(bool controllerInOtherSubnet = false)
        {
            var settings = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", "standin-network.settings"))
                .Where(l => l.Contains("=") && !l.StartsWith("#"))
                .Select(l => l.Split(new[] { '=' }, 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            var range = (Environment.GetEnvironmentVariable("SYMPHOLIGHT_STANDIN_SUBNET_RANGE") ?? settings["subnetRange"]).Split('/');
            var rangeSize = 1L << (32 - int.Parse(range[1]));
            var rangeStart = ToNumber(IPAddress.Parse(range[0]));
            // Test classes of two collections may hold a network at the same time: each network of
            // the run takes its own pair of subnets, or both host ends would carry one address.
            var instance = Interlocked.Increment(ref counter);
            var subnet = rangeStart + (Process.GetCurrentProcess().Id * 4L + instance % 4) % (rangeSize / 512) * 512;

            SubnetMask = IPAddress.Parse("255.255.255.0");
            HostAddress = ToAddress(subnet + 1);
            ControllerAddress = ToAddress(subnet + (controllerInOtherSubnet ? 256 : 0) + 2);
            const int prefix = 24;

            var id = Process.GetCurrentProcess().Id % 100000 + "x" + instance;
            _namespace = "slt" + id;
            _hostInterface = "slth" + id;
            var controllerInterface = "sltc" + id;
            NamespacePath = "/var/run/netns/" + _namespace;

            Ip("netns add " + _namespace);
            Ip($"link add {_hostInterface} type veth peer name {controllerInterface}");
            Ip($"link set {controllerInterface} netns {_namespace}");
            Ip($"addr add {HostAddress}/{prefix} dev {_hostInterface}");
            Ip($"link set {_hostInterface} up");
            Ip($"netns exec {_namespace} ip addr add {ControllerAddress}/{prefix} dev {controllerInterface}");
            Ip($"netns exec {_namespace} ip link set {controllerInterface} up");
            Ip($"netns exec {_namespace} ip route add default dev {controllerInterface}");
            // The veth pair reports "up" only once both ends are up; the program opens ports on
            // adapters that are up only.
            Thread.Sleep(200);
        }

        public IPAddress HostAddress { get; }

        public IPAddress ControllerAddress { get; }

        public IPAddress SubnetMask { get; }

        public string NamespacePath { get; }

        public ControllerStandIn StartController(string name, byte lastMacByte = 1)
        {
            return new ControllerStandIn(ControllerAddress, SubnetMask, new byte[] { 2, 0, 0, 0x5e, 0, lastMacByte }, name, 6, NamespacePath);
        }

        public void Dispose()
        {
            Ip("netns del " + _namespace);
        }

        private static long ToNumber(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            return (long) bytes[0] << 24 | (long) bytes[1] << 16 | (long) bytes[2] << 8 | bytes[3];
        }

        private static IPAddress ToAddress(long number)
        {
            return new IPAddress(new[] { (byte) (number >> 24), (byte) (number >> 16), (byte) (number >> 8), (byte) number });
        }

        private static void Ip(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ip " + arguments + ": " + error);
            }
        }
    }
}
