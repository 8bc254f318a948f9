using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SympholightCore.Modbus;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Modbus.Engine;
using SympholightCore.Workflow.Blocks.Modbus.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.DistributedData;
using Torverex.Modbus;
using Torverex.Modbus.Devices;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksMisc
{
    /// <summary>
    /// The Modbus device block as CoreLifetimeManager registers it: the show's Modbus devices are
    /// its targets, the block gets a port per value of the device's default group, and a value
    /// read from the device comes out of the running block.
    /// </summary>
    [Collection("Workflow engine")]
    public class ModbusDeviceBlockTests
    {
        [Fact]
        public void ValueReadFromTheDeviceComesOutOfTheRunningBlock()
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var workflow = new DesignTimeWorkflowModel();
            var tab = workflow.CreateTab("Main").TabIdentifier;
            var scheduler = new WorkflowScheduler();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            var runtime = new RuntimeWorkflowModel(scheduler, null);
            try
            {
                using (var serialInterfaces = new SerialInterfaceRepository(devices, new FunctionalInterfaceProvider()))
                using (var modbus = new ExternalModbusManager(new NoShows(), devices, systemModel, serialInterfaces))
                {
                    workflow.RegisterBlockFactory(new ModbusDeviceDesignTimeBlockFactory(workflow, modbus));
                    runtime.RegisterBlockFactory(new ModbusDeviceRuntimeBlockFactory(workflow, modbus));
                    var device = systemModel.Create(SerialRs485EndpointTypes.SerialModbusDevice, Guid.NewGuid());
                    var generic = device.FindSoleInterface(ModbusBusGenericInterface.Type);
                    device.FindSoleInterface(ModbusBusSerialInterface.Type).GetAttribute(ModbusBusSerialInterface.AttributeBusId).Value = 7;
                    generic.GetAttribute(ModbusBusGenericInterface.AttributeConfigId).Value = modbus.DeviceConfigs[0].Id;
                    generic.GetAttribute(ModbusBusGenericInterface.AttributeActive).Value = true;
                    var serialDevice = (ISerialModbusDevice)modbus.GetModbusDevice(device.ID).ModbusDevice;

                    List<TargetInstance> targets;
                    Assert.True(workflow.AvailableTargetInstances.TryGetValue(ModbusDeviceBlock.Type, out targets));
                    Assert.Equal(device.ID.ToString(), Assert.Single(targets).Id);

                    using (new EngineRuntimeAdapter(workflow, runtime, true))
                    {
                        var block = workflow.CreateDesignTimeBlock(ModbusDeviceBlock.Type, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                        var running = Assert.IsType<ModbusDeviceRuntimeBlock>(runtime.FindBlock(block.Id));
                        var outputs = running.Ports.Where(p => p.Identifier.StartsWith(ModbusDeviceBlock.OutputPortIdentifierPrefix, StringComparison.Ordinal)).ToList();
                        Assert.NotEmpty(outputs);

                        // The Modbus manager polls the device's values in turn; the device (here the
                        // test) answers each read with registers of 1.
                        serialDevice.SendDataFrameToDevice += (sender, e) =>
                        {
                            var request = e.DataFrameBytes;
                            if (request[1] != ModbusRtu.ReadHoldingRegisters && request[1] != ModbusRtu.ReadInputRegisters)
                                return;
                            int count = request[4] << 8 | request[5];
                            var answer = new List<byte> { request[0], request[1], (byte)(count * 2) };
                            for (int r = 0; r < count; r++)
                                answer.AddRange(new byte[] { 0, 1 });
                            var crc = ModbusRtu.Crc(answer.ToArray(), answer.Count);
                            answer.Add((byte)crc);
                            answer.Add((byte)(crc >> 8));
                            serialDevice.ReceiveDataFrameFromDevice(answer.ToArray());
                        };
                        RuntimeDataPort shown = null;
                        var watch = System.Diagnostics.Stopwatch.StartNew();
                        while (shown == null && watch.ElapsedMilliseconds < 10000)
                        {
                            System.Threading.Thread.Sleep(20);
                            shown = outputs.OfType<RuntimeDataPort>().FirstOrDefault(p => p.CurrentValue != null && !Equals(p.CurrentValue, 0L) && !Equals(p.CurrentValue, 0.0) && !Equals(p.CurrentValue, false));
                        }
                        Assert.True(shown != null, "no output value came out");
                    }
                }
            }
            finally
            {
                runtime.Clear();
                runtime.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }
    }
}
