// Part of the ENet controller stand-in: presenting itself as a node of the Sympl family (its
// device info then carries a hardware type, which tells the program the node's model), with
// DALI ballasts on its DALI lines and Modbus slaves on its serial ports, as set on its command
// line: --hardware-type N, --dali-line LINE:ADDRESS[,ADDRESS...], --modbus-slave PORT:ADDRESS
// (each line or slave option may be given more than once). RDM fixtures on the DMX ports of any
// controller are set there too: --rdm-fixture PORT:MANUFACTURER:DEVICE (the UID in hex).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ENetControllerStandIn
{
    public sealed partial class ControllerStandIn
    {
        private const byte KindSymplDeviceInfo = 4;

        /// <summary>The hardware type a Sympl node reports (0: no Sympl node, a plain controller).</summary>
        public ushort HardwareType { get; set; }

        internal const string SymplNodeUsage = " [--hardware-type N] [--dali-line LINE:ADDRESS[,ADDRESS...]] [--modbus-slave PORT:ADDRESS] [--rdm-fixture PORT:MANUFACTURER:DEVICE]";

        /// <summary>Takes the Sympl node options of the command line.</summary>
        internal void ApplySymplNodeOptions(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i++)
            {
                var value = args[i + 1].Split(':');
                switch (args[i])
                {
                    case "--hardware-type":
                        HardwareType = ushort.Parse(args[i + 1], CultureInfo.InvariantCulture);
                        break;
                    case "--dali-line":
                        lock (_sync)
                            DaliLines[int.Parse(value[0], CultureInfo.InvariantCulture)] = value[1].Split(',')
                                .Select(address => new DaliBallastStandIn(byte.Parse(address, CultureInfo.InvariantCulture))).ToList();
                        break;
                    case "--modbus-slave":
                        lock (_sync)
                        {
                            var port = int.Parse(value[0], CultureInfo.InvariantCulture);
                            if (!SerialPorts.ContainsKey(port))
                                SerialPorts[port] = new List<ModbusSlaveStandIn>();
                            SerialPorts[port].Add(new ModbusSlaveStandIn(byte.Parse(value[1], CultureInfo.InvariantCulture)));
                        }
                        break;
                    case "--rdm-fixture":
                        lock (_sync)
                        {
                            var port = int.Parse(value[0], CultureInfo.InvariantCulture);
                            if (!RdmPorts.ContainsKey(port))
                                RdmPorts[port] = new List<RdmFixtureStandIn>();
                            RdmPorts[port].Add(new RdmFixtureStandIn(ushort.Parse(value[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture),
                                uint.Parse(value[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture)));
                        }
                        break;
                }
            }
        }
    }
}
