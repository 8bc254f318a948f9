using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Serial;
using Torverex.Modbus;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;
using Torverex.Modbus.Devices.Values;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    [Collection(nameof(StandInNetwork))]
    public class ModbusTests
    {
        private static IDeviceConfig Config(IModbusManager manager)
        {
            var f = manager.Factory;
            var config = f.CreateDeviceConfig(Guid.NewGuid(), "I/O module", defaultRefreshTime: 250);
            config.ValueConfigs.AddValueConfig(f.CreateValueConfig("status", "Status", "", ModbusValueType.Integer, ModbusReadFunction.InputRegister,
                ModbusWriteFunction.None, ModbusDotNetByteOrder.CdBaAfNe,
                new[] { f.CreateByteAddressMapping(4097, HighLow.High), f.CreateByteAddressMapping(4097, HighLow.Low), f.CreateByteAddressMapping(4096, HighLow.High), f.CreateByteAddressMapping(4096, HighLow.Low) },
                new IValueRefreshTime[] { }, 250, 0.001, ""));
            config.ValueConfigs.AddValueConfig(f.CreateValueConfig("target", "Target", "", ModbusValueType.UnsignedShort, ModbusReadFunction.None,
                ModbusWriteFunction.HoldingRegister, ModbusDotNetByteOrder.CdBaAfNe,
                new[] { f.CreateByteAddressMapping(8193, HighLow.High), f.CreateByteAddressMapping(8193, HighLow.Low) },
                new[] { f.CreateValueRefreshTime("status", 0) }, 400, 1, ""));
            manager.DeviceConfigs.AddDeviceConfig(config);
            return config;
        }

        [Fact]
        public void AReadReturnsTheRegisterOfTheSlaveAndAWriteReachesIt()
        {
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var slave = new ModbusSlaveStandIn(5);
                slave.InputRegisters[4096] = 0x0001;
                slave.InputRegisters[4097] = 0x0002;
                standIn.SerialPorts[0] = new List<ModbusSlaveStandIn> { slave };

                using (var layer = new ControllerLayer(network, 1))
                using (var serialInterfaces = new SerialInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                {
                    serialInterfaces.Initialize();
                    var serial = Assert.Single(serialInterfaces.Interfaces);
                    var manager = ModbusManagerFactory.GetModbusManager();
                    try
                    {
                        var config = Config(manager);
                        var device = manager.Factory.CreateSerialModbusDevice(Guid.NewGuid(), config.Id, "Module", 5, serial.Device.ID);
                        Assert.True(manager.ModbusDevices.AddModbusDevice(device));
                        // joined as ExternalModbusDevice joins them: frames on port 0 both ways
                        device.SendDataFrameToDevice += (sender, e) => serial.SendData(0, e.DataFrameBytes, 20u, 256u, 0u);
                        serial.DataReceived += (sender, e) => { if (e.Port == 0) device.ReceiveDataFrameFromDevice(e.Buffer); };
                        var changes = new BlockingCollection<IModbusValue>();
                        device.ModbusValueChanged += (sender, e) => changes.Add(e.ModbusValueObject);

                        device.IsActive = true;

                        Assert.True(changes.TryTake(out var read, 5000));
                        Assert.Equal("status", read.Identifier);
                        Assert.Equal(0x00020001, read.Value);
                        Assert.Equal(131.073, read.ScaledValue, 6);

                        // A write goes to the holding register and makes the status be read again.
                        slave.InputRegisters[4096] = 0x0003;
                        device.ModbusValues.GetValueByIdentifier("target").Value = (ushort) 1234;
                        Assert.True(changes.TryTake(out read, 5000));
                        Assert.Equal(1234, slave.HoldingRegisters[8193]);
                        Assert.Equal(0x00020003, read.Value);
                    }
                    finally
                    {
                        ModbusManagerFactory.DisposeModbusManager(ref manager);
                    }
                }
            }
        }

        [Fact]
        public void AFrameCarriesTheCrcOfItsBytes()
        {
            // the read request of the Modbus specification's example: CRC C5 CD
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, ModbusRtu.ReadRegisters(1, ModbusRtu.ReadHoldingRegisters, 0, 10));
            var write = ModbusRtu.WriteRegisters(7, 0x10, new ushort[] { 1, 2 });
            Assert.Equal(new byte[] { 7, 16, 0, 0x10, 0, 2, 4, 0, 1, 0, 2 }, write.Take(11));
            Assert.True(ModbusRtu.HasValidCrc(write));
            write[3] ^= 1;
            Assert.False(ModbusRtu.HasValidCrc(write));
        }

        [Fact]
        public void AValueIsMadeOfItsMappedBytesMostSignificantFirst()
        {
            var manager = ModbusManagerFactory.GetModbusManager();
            try
            {
                var device = manager.Factory.CreateSerialModbusDevice(Guid.NewGuid(), Config(manager).Id, "Module", 1, Guid.Empty);
                var target = (ModbusValue) device.ModbusValues.GetValueByIdentifier("target");
                Assert.Equal(new Dictionary<ushort, ushort> { { 8193, 0xFFFE } }, target.ToRegisters((ushort) 0xFFFE));

                var status = (ModbusValue) device.ModbusValues.GetValueByIdentifier("status");
                Assert.True(status.Update(new Dictionary<ushort, ushort> { { 4096, 0xFFFF }, { 4097, 0xFFFF } }));
                Assert.Equal(-1, status.Value);
                Assert.False(status.Update(new Dictionary<ushort, ushort> { { 4096, 0xFFFF }, { 4097, 0xFFFF } }));
                Assert.Equal(1.5f, ModbusValue.FromBytes(ModbusValueType.Float, new byte[] { 0x3F, 0xC0, 0, 0 }));
                Assert.Equal((short) -2, ModbusValue.FromBytes(ModbusValueType.Int16, new byte[] { 0xFF, 0xFE }));
            }
            finally
            {
                ModbusManagerFactory.DisposeModbusManager(ref manager);
            }
        }
    }
}
