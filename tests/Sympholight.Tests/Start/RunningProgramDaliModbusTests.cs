using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using ENetControllerStandIn;
using SympholightCore.AppConfiguration;
using SympholightCore.ShowManagement.Persistence;
using Sympholight.Tests.Devices;
using SympholightServer;
using Torverex.Base;
using Torverex.Dali;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Repository;
using Xunit;

namespace Sympholight.Tests.Start
{
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public class RunningProgramDaliModbusTests
    {
        /// <summary>
        /// The program started with a show on its command line: a DALI gateway with two ballasts
        /// on its line and a serial node with a Modbus device on its RS-485 line, both found on
        /// the stand-in networks as Sympl nodes of those models. The gateway's line engine scans
        /// the stand-in's line (the show's ballasts come online) and sends a level; the Modbus
        /// device's values are read from the stand-in's slave.
        /// </summary>
        [Fact]
        public void AShowsDaliLineAndModbusDeviceReachTheFoundNodes()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightRest" + Guid.NewGuid().ToString("N"));
            using (var daliNetwork = new StandInNetwork())
            using (var serialNetwork = new StandInNetwork())
            using (var gateway = daliNetwork.StartController("Gateway"))
            using (var node = serialNetwork.StartController("Serial node", 2))
            {
                gateway.HardwareType = 2;
                var ballast = new DaliBallastStandIn(17) { Level = 254 };
                gateway.DaliLines[0] = new List<DaliBallastStandIn> { new DaliBallastStandIn(3), ballast };
                node.HardwareType = 15;
                node.SerialPorts[0] = new List<ModbusSlaveStandIn> { new ModbusSlaveStandIn(5) };
                var requests = new BlockingCollection<string>();
                node.Log += (sender, text) => { if (text.StartsWith("serial port 0 request 05-04")) requests.Add(text); };

                Directory.CreateDirectory(root);
                var show = new SystemModel();
                new SystemDeviceTypeRegistration(show).RegisterSystemModelTypes();
                var line = Show(show, Path.Combine(root, "Show.smes"), out var module);

                SympholightInitialization.Initialize();
                ILifetimeScope ioc = IoC.BootstrapApplication();
                try
                {
                    var configuration = RunningProgramRestApiTests.Configure(ioc, root);
                    configuration.DisabledEnetIpAddresses = ENet.ENetManagerTests.AllAddressesBut(daliNetwork.HostAddress)
                        .Where(address => address != serialNetwork.HostAddress.ToString()).ToList();
                    var backend = ioc.Resolve<SympholightInstance>(new NamedParameter("args", new[] { Path.Combine(root, "Show.smes") }));
                    var input = new RunningProgramRestApiTests.OpenInput();
                    Console.SetIn(input);
                    var run = Task.Run(() => backend.Run());

                    Assert.True(SpinWait.SpinUntil(() => backend.Core.SympholightDaliManager?.GetDaliLine(line)?.GetLiveDevices().Length == 2, 60000));
                    var daliManager = backend.Core.SympholightDaliManager;
                    Assert.Equal(SymplNodeTypes.SymplDali, backend.Core.DevicesManager.GetInterfaces().Single(d => d.Name == "Gateway").DeviceType);
                    Assert.Contains(gateway.DaliFrames, f => f.Line == 0 && f.Data.SequenceEqual(new byte[] { 0x23, 0x91 }));
                    // the fade time of the show reaches ballast 17: DTR0 4, then STORE DTR AS FADE TIME
                    Assert.True(SpinWait.SpinUntil(() => gateway.DaliFrames.Select(f => BitConverter.ToString(f.Data)).Aggregate("", (all, f) => all + " " + f).Contains("A3-04 23-2E"), 5000));
                    // the values read from the ballast reach its live device
                    Assert.Equal(100.0, daliManager.GetDaliLine(line).GetLiveDevices().OfType<ILiveDaliBallast>().Single(b => b.RealDeviceAddress.ShortAddress == 17).TargetLevel, 6);
                    daliManager.ExecuteDeviceInstantCommand(line, new DaliInstantDeviceCommand(DaliProtocolType.Ballast, DaliAddressType.Short, 17, DaliInstantDeviceCommand.InstantCommandType.Direct, 200));
                    Assert.True(SpinWait.SpinUntil(() => ballast.Level == 200, 5000));

                    Assert.True(requests.TryTake(out _, 30000));
                    Assert.NotNull(backend.Core.SympholightModbusManager.GetModbusDevice(module).ModbusDevice);

                    input.Closed.Set();
                    Assert.True(run.Wait(60000));
                    backend.Dispose();
                }
                finally
                {
                    Console.SetIn(TextReader.Null);
                    // After a failed check the container disposes the program, whose clean-up asks
                    // the container being disposed: that error would hide the failed check.
                    try { IoC.Dispose(); } catch (ObjectDisposedException) { }
                    Directory.Delete(root, true);
                }
            }
        }

        /// <summary>
        /// The show file as the program writes it, without its versions; returns the DALI line.
        /// </summary>
        private static Guid Show(SystemModel show, string path, out Guid module)
        {
            var line = show.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "DALI 1");
            // the ballasts first: the show's first device
            foreach (byte address in new byte[] { 3, 17 })
            {
                var ballast = show.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                ballast.GetAttribute(DaliBallastType.AttributeFadeTime).Value = DaliBallastFadeTime.Fade2_0s;
                var port = ballast.FindSoleInterface(DaliLineInputBusInterface.Type);
                port.BusConnection = line.GetRole(DaliLineBus.SlaveRole);
                ((BusInterface) port).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, new DaliDeviceAddress(line.ID, DaliProtocolType.Ballast, address));
            }

            var gateway = show.Create(SymplNodeTypes.SymplDali, Guid.NewGuid());
            gateway.Name = "Gateway";
            gateway.FindSoleInterface(DaliLineOutputBusInterface.Type).BusConnection = line.GetRole(DaliLineBus.MasterRole);
            var node = show.Create(SymplNodeTypes.SymplSerial, Guid.NewGuid());
            node.Name = "Serial node";
            var rs485 = show.Create(SerialRs485Bus.Type, Guid.NewGuid(), -1, "RS-485 1");
            node.FindSoleInterface(SerialRs485MasterBusInterface.Type).BusConnection = rs485.GetRole(SerialRs485Bus.MasterRole);
            var device = show.Create(SerialRs485EndpointTypes.SerialModbusDevice, Guid.NewGuid());
            device.FindSoleInterface(SerialRs485EndpointBusInterface.Type).BusConnection = rs485.GetRole(SerialRs485Bus.EndpointRole);
            device.FindSoleInterface(ModbusBusSerialInterface.Type).GetAttribute(ModbusBusSerialInterface.AttributeBusId).Value = (byte) 5;
            var generic = device.FindSoleInterface(ModbusBusGenericInterface.Type);
            // the I/O module SPX 44210, a configuration the program brings along
            generic.GetAttribute(ModbusBusGenericInterface.AttributeConfigId).Value = new Guid("00000000-0000-0000-0000-000000000501");
            generic.GetAttribute(ModbusBusGenericInterface.AttributeActive).Value = true;
            module = device.ID;

            var file = new PersistentShowFile
            {
                Models = new List<PersistentModel> { (PersistentModel) new SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelWriter(show).SaveToPersistentModel() },
                ShowId = Guid.NewGuid(),
                SaveId = Guid.NewGuid()
            };
            using (var stream = File.Create(path))
                file.SaveToXml(stream);
            return line.ID;
        }
    }
}
