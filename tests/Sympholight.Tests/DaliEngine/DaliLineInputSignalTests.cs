using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using ENetControllerStandIn;
using SympholightCore.AppConfiguration;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Dali;
using SympholightCore.Workflow.Blocks.Dali.Engine;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using Sympholight.Tests.Workflow;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Threading;
using Torverex.Controllers.DeviceManagement;
using Torverex.Dali;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.DataCollection;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.DistributedData;
using Torverex.OldRenderEngine.Engine;
using Torverex.OldRenderEngine.Engine.Channels.Specification;
using Torverex.OldRenderEngine.Engine.Core;
using Xunit;

namespace Sympholight.Tests.DaliEngine
{
    /// <summary>
    /// Input devices on a DALI line of the show: their event messages come through the controller
    /// to the line engine and on to the blocks of a running workflow that listen to the line or to
    /// the device.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DaliLineInputSignalTests
    {
        private sealed class CallingThread : ISynchronizationTarget
        {
            public void ExecuteSynchronized(Action action)
            {
                action();
            }
        }

        /// <summary>
        /// A controller stand-in with line 1 run by the DALI manager of a show, and a running workflow.
        /// </summary>
        private static void WithDaliLine(Action<ControllerStandIn, ControllerLayer, ExternalDaliManager, ExternalDaliLine, DesignTimeWorkflowModel, RuntimeWorkflowModel> test)
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            var scheduler = new WorkflowScheduler();
            scheduler.Initialize();
            var model = new RuntimeWorkflowModel(scheduler, null);
            try
            {
                using (var network = new StandInNetwork())
                using (var standIn = network.StartController("Stage left"))
                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var groups = new ChannelGroupSpecsManager(new LayoutModel()))
                {
                    daliInterfaces.Initialize();
                    var systemModel = layer.SystemModel;
                    var engine = new EngineCore(new DesignTimeContent("Content"));
                    var daliEngine = new DaliEngineModule(new ContentRenderPipeline("Setup", engine), new ContentRenderPipeline("Output", engine), systemModel,
                        new ChannelSpecsManager(systemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(systemModel, DaliOsmInputFuncSpec.Class));
                    var manager = new ExternalDaliManager(systemModel, new LayoutModel(), daliInterfaces, layer.Manager, groups, daliEngine, new NoShows(), new DataCollector(), new DateTimeProvider(null, true));
                    daliEngine.ExternalDaliManager = manager;
                    var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                    manager.CreateLineEngine(bus, true);
                    var line = manager.GetDaliLine(bus.ID);
                    line.Connect(1, Assert.Single(daliInterfaces.Interfaces), null);
                    var design = new DesignTimeWorkflowModel();
                    using (new EngineRuntimeAdapter(design, model))
                    {
                        test(standIn, layer, manager, line, design, model);
                    }
                    line.Dispose();
                    manager.Dispose();
                }
            }
            finally
            {
                model.Clear();
                model.Dispose();
                scheduler.Deinitialize();
                IoC.Dispose();
            }
        }

        /// <summary>
        /// Sends until the condition holds (at most 5 s): what the line sends before the program
        /// has the controller online is lost, as on a real line.
        /// </summary>
        private static bool SendUntil(Func<bool> send, Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 5000)
            {
                Assert.True(send());
                for (var i = 0; i < 20; i++)
                {
                    if (condition())
                        return true;
                    Thread.Sleep(10);
                }
            }
            return condition();
        }

        [Fact]
        public void AButtonPressOnTheLineSetsThePressedStateOfTheLinePushButtonBlock()
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                design.RegisterBlockFactory(new DaliLineInputPushButtonDesignTimeBlockFactory(design, manager));
                model.RegisterBlockFactory(new DaliLineInputPushButtonRuntimeBlockFactory(design, manager));
                var tab = design.CreateTab("Main").TabIdentifier;
                var button = design.CreateDesignTimeBlock(DaliLineInputPushButtonBlock.BlockDefinition, 0, 0, tab, line.LineId.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var pressed = (RuntimeDataPort<bool>) model.FindBlock(button.Id).Ports.Single(p => p.PortDescriptor == DaliLineInputPushButtonBlock.PressedStatePort);
                Assert.False(pressed.CurrentValue);

                // Event information 0x009: the button is pressed and a short press is detected.
                Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 9, 1, 0x009), () => pressed.CurrentValue), "the press did not reach the block");
            });
        }

        [Fact]
        public void APushButtonOfTheShowSwitchesTheOnValueOfItsBlock()
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                // The push button instance 0 of the input device at short address 9, a device of the show on the line.
                var device = layer.SystemModel.Create(DaliStdInputTypes.DaliStdInputPushButton, Guid.NewGuid());
                ((BusInterface) device.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                    new DaliDeviceAddress(line.LineId, DaliProtocolType.Input, 9, 0));
                line.AddDevice(device);
                using (var observer = new WorkflowModelReferenceObserver(layer.SystemModel, null))
                {
                    design.RegisterBlockFactory(new DaliPushButtonDesignTimeBlockFactory(layer.Manager, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputPushButton }, design, new CallingThread()));
                    model.RegisterBlockFactory(new DaliPushButtonBlockFactory(layer.Manager, design, manager));
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var button = design.CreateDesignTimeBlock(DaliPushButtonBlockType.BlockType, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var onValue = (RuntimeDataPort<bool>) model.FindBlock(button.Id).Ports.Single(p => p.PortDescriptor == DaliPushButtonBlockType.OnValuePort);

                    Assert.False(onValue.CurrentValue);

                    Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 9, 1, 0x002), () => onValue.CurrentValue), "the press did not reach the block");
                }
            });
        }

        [Fact]
        public void AnAbsoluteInputOfTheShowPublishesTheValueOfItsEvent()
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                var device = layer.SystemModel.Create(DaliStdInputTypes.DaliStdInputAbsolute, Guid.NewGuid());
                ((BusInterface) device.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                    new DaliDeviceAddress(line.LineId, DaliProtocolType.Input, 4, 0));
                line.AddDevice(device);
                using (var observer = new WorkflowModelReferenceObserver(layer.SystemModel, null))
                {
                    design.RegisterBlockFactory(new DaliAbsoluteInputDesignTimeBlockFactory(layer.Manager, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputAbsolute }, design, new CallingThread()));
                    model.RegisterBlockFactory(new DaliAbsoluteInputBlockFactory(layer.Manager, design, manager));
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var input = design.CreateDesignTimeBlock(DaliAbsoluteInputBlockType.BlockType, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var value = (RuntimeDataPort<double>) model.FindBlock(input.Id).Ports.Single(p => p.PortDescriptor == DaliValueInputBlockDescriptors.ValuePort);

                    // Instance type 2 (absolute input), event information 512 of at most 1023.
                    Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 4, 2, 512), () => value.CurrentValue == 512.0), "the value did not reach the block");
                }
            });
        }

        [Fact]
        public void AGenericInputOfTheShowPublishesTheValueOfItsEvent()
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                var device = layer.SystemModel.Create(DaliStdInputTypes.DaliStdInputGeneric, Guid.NewGuid());
                ((BusInterface) device.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                    new DaliDeviceAddress(line.LineId, DaliProtocolType.Input, 7, 0));
                line.AddDevice(device);
                using (var observer = new WorkflowModelReferenceObserver(layer.SystemModel, null))
                {
                    design.RegisterBlockFactory(new DaliGenericInputDesignTimeBlockFactory(layer.Manager, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputGeneric }, design, new CallingThread()));
                    model.RegisterBlockFactory(new DaliGenericInputBlockFactory(layer.Manager, design, manager));
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var input = design.CreateDesignTimeBlock(DaliGenericInputBlockType.BlockType, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    var raw = (RuntimeDataPort<long>) model.FindBlock(input.Id).Ports.Single(p => p.PortDescriptor == DaliValueInputBlockDescriptors.RawValuePort);

                    // Instance type 0 (generic input), event information 300.
                    Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 7, 0, 300), () => raw.CurrentValue == 300), "the value did not reach the block");
                }
            });
        }

        [Fact]
        public void AnOccupancySensorOfTheShowHoldsItsStateUntilTheTimeoutAfterItsDetection()
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                var device = layer.SystemModel.Create(DaliStdInputTypes.DaliStdInputOccupancySensor, Guid.NewGuid());
                ((BusInterface) device.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                    new DaliDeviceAddress(line.LineId, DaliProtocolType.Input, 6, 0));
                line.AddDevice(device);
                using (var observer = new WorkflowModelReferenceObserver(layer.SystemModel, null))
                {
                    design.RegisterBlockFactory(new DaliOccupancySensorDesignTimeBlockFactory(layer.Manager, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputOccupancySensor }, design, new CallingThread()));
                    model.RegisterBlockFactory(new DaliInputOccupancySensorFactory(layer.Manager, design, manager));
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var sensor = design.CreateDesignTimeBlock(DaliInputOccupancySensorBlock.RealBlockType, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    sensor.GetProperty(DaliInputOccupancySensorBlock.DaliInputOccupancySensorTimeout).Value = 0.3;
                    sensor.GetProperty(DaliInputOccupancySensorBlock.DaliInputOccupancySensorRetriggerable).Value = true;
                    var state = (RuntimeDataPort<bool>) model.FindBlock(sensor.Id).Ports.Single(p => p.PortDescriptor == DaliInputOccupancySensorBlock.PortDaliState);

                    // Instance type 3 (occupancy sensor), event information 1: occupied.
                    Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 6, 3, 0x001), () => state.CurrentValue), "the detection did not reach the block");
                    Assert.True(SpinWait.SpinUntil(() => !state.CurrentValue, 5000), "the state did not fall back after the timeout");
                }
            });
        }
        /// <summary>
        /// A DALI-2 light sensor of the show at short address 5 on the line, with its designer block
        /// (A.DaliLightSensorDesignTimeBlockFactory) and the runtime factory CoreLifetimeManager registers for it.
        /// </summary>
        private static void WithLightSensorBlock(Action<ControllerStandIn, IDesignTimeBlock, RuntimeBlock> test)
        {
            WithDaliLine((standIn, layer, manager, line, design, model) =>
            {
                var device = layer.SystemModel.Create(DaliStdInputTypes.DaliStdInputLightSensor, Guid.NewGuid());
                ((BusInterface) device.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                    new DaliDeviceAddress(line.LineId, DaliProtocolType.Input, 5, 0));
                line.AddDevice(device);
                using (var observer = new WorkflowModelReferenceObserver(layer.SystemModel, null))
                using (var factory = new A.DaliLightSensorDesignTimeBlockFactory(layer.Manager, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputLightSensor }, design, new CallingThread()))
                {
                    design.RegisterBlockFactory(factory);
                    model.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.DaliGroup.Model.DaliLightSensorDaliGroupRuntimeBlockFactory(layer.SystemModel, layer.Manager, design, manager));
                    var tab = design.CreateTab("Main").TabIdentifier;
                    var sensor = design.CreateDesignTimeBlock(A.DaliLightSensorBlockDescriptor.Definition, 0, 0, tab, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    test(standIn, sensor, model.FindBlock(sensor.Id));
                }
            });
        }

        private static RuntimeDataPort<double> Output(RuntimeBlock block, DoublePortDescriptor descriptor)
        {
            return (RuntimeDataPort<double>) block.Ports.Single(p => p.PortDescriptor == descriptor);
        }

        [Fact]
        public void ALightSensorOfTheShowPublishesItsReadingInPercentOfTheReportedRange()
        {
            WithLightSensorBlock((standIn, sensor, block) =>
            {
                var actual = Output(block, A.DaliLightSensorBlockDescriptor.ValueOutput);

                // Instance type 4 (light sensor), event information 512 of at most 1023.
                Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 5, 4, 512), () => actual.CurrentValue > 0), "the reading did not reach the block");
                Assert.Equal(512 * 100 / 1023.0, actual.CurrentValue, 9);
                Assert.Equal(100.0, Output(block, A.DaliLightSensorBlockDescriptor.MaximumOutput).CurrentValue);
            });
        }

        [Fact]
        public void InLuxModeALightSensorReadingIsMappedOntoTheSensorsLuxRange()
        {
            WithLightSensorBlock((standIn, sensor, block) =>
            {
                sensor.GetProperty(A.DaliLightSensorBlockDescriptor.ValueTypeProperty).Value = DaliLightSensorValueType.Lux;
                var actual = Output(block, A.DaliLightSensorBlockDescriptor.ValueOutput);

                // Before a reading the lux minimum stands; the sensor's range is 0 to 1000 lux.
                Assert.Equal(1000.0, Output(block, A.DaliLightSensorBlockDescriptor.MaximumOutput).CurrentValue);
                Assert.True(SendUntil(() => standIn.SendDaliInputEvent(1, 5, 4, 256), () => actual.CurrentValue > 0), "the reading did not reach the block");
                Assert.Equal(256 * 1000 / 1023.0, actual.CurrentValue, 9);
            });
        }

        /// <summary>
        /// Line 2 run by the DALI manager of a show with no controller, and a running workflow (the
        /// test bench): the test hands the blocks the event messages of the line's input devices
        /// (Signal).
        /// </summary>
        private static void WithLineEngine(Action<SystemModel, DevicesManager, ExternalDaliManager, ExternalDaliLine, BlockTestBench> test)
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            using (var daliInterfaces = new DaliInterfaceRepository(devices, new FunctionalInterfaceProvider()))
            using (var groups = new ChannelGroupSpecsManager(new LayoutModel()))
            {
                var engine = new EngineCore(new DesignTimeContent("Content"));
                var daliEngine = new DaliEngineModule(new ContentRenderPipeline("Setup", engine), new ContentRenderPipeline("Output", engine), systemModel,
                    new ChannelSpecsManager(systemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(systemModel, DaliOsmInputFuncSpec.Class));
                var manager = new ExternalDaliManager(systemModel, new LayoutModel(), daliInterfaces, devices, groups, daliEngine, new NoShows(), new DataCollector(), new DateTimeProvider(null, true));
                daliEngine.ExternalDaliManager = manager;
                var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                manager.CreateLineEngine(bus, false);
                using (var bench = new BlockTestBench())
                {
                    test(systemModel, devices, manager, manager.GetDaliLine(bus.ID), bench);
                }
                manager.Dispose();
            }
        }

        /// <summary>
        /// An event message of instance 0 of the input device at the short address, of at most 1023,
        /// raised as the line engine raises it.
        /// </summary>
        private static void Signal(ExternalDaliLine line, Guid deviceId, byte shortAddress, byte instanceType, ushort value)
        {
            var raise = (EventHandler<DaliInputSignalEventArgs>) typeof(DaliLineEngine).GetField("DeviceInputSignal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line.LineEngine);
            raise(line.LineEngine, new DaliStdInputSignalEventArgs(line.LineId, deviceId, DaliProtocolType.Input, shortAddress, 0, instanceType, Guid.Empty,
                value, value, 0, 0x3FF, 10, DaliInputSignalEventArgs.PushValueType.None));
        }

        [Fact]
        public void SwitchingTheGenericLineInputBlockToPercentRepublishesItsLastValueInPercent()
        {
            WithLineEngine((systemModel, devices, manager, line, bench) =>
            {
                bench.Design.RegisterBlockFactory(new A.DaliLineInputGenericDesignTimeBlockFactory(bench.Design, manager));
                bench.Runtime.RegisterBlockFactory(new DaliLineInputGenericRuntimeBlockFactory(bench.Design, manager));
                var input = bench.Design.CreateDesignTimeBlock(A.DaliLineInputGenericBlockDefinition.BlockDefinition, 0, 0, bench.Design.CreateTab("Line").TabIdentifier, line.LineId.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var value = Output(bench.Running<RuntimeBlock>(input), A.DaliLineInputGenericBlockDefinition.DoubleOutput1);
                input.GetProperty(A.DaliLineInputGenericBlockDefinition.FirstOption).Value = false;

                Signal(line, Guid.Empty, 7, 0, 512);
                Assert.Equal(512.0, value.CurrentValue);
                input.GetProperty(A.DaliLineInputGenericBlockDefinition.FirstOption).Value = true;
                Assert.Equal(512 * 100 / 1023.0, value.CurrentValue, 9);
            });
        }

        [Fact]
        public void ALightSensorReadingRaisesTheReadingEventOnce()
        {
            WithLineEngine((systemModel, devices, manager, line, bench) =>
            {
                var device = systemModel.Create(DaliStdInputTypes.DaliStdInputLightSensor, Guid.NewGuid());
                using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
                using (var factory = new A.DaliLightSensorDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputLightSensor }, bench.Design, new CallingThread()))
                {
                    bench.Design.RegisterBlockFactory(factory);
                    bench.Runtime.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.DaliGroup.Model.DaliLightSensorDaliGroupRuntimeBlockFactory(systemModel, devices, bench.Design, manager));
                    var sinkDesign = bench.Place(BlockTestBench.SinkType);
                    var sensor = bench.Design.CreateDesignTimeBlock(A.DaliLightSensorBlockDescriptor.Definition, 0, 100, bench.Design.CreateTab("Sensor").TabIdentifier, device.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    Assert.NotNull(sensor.GetPort(A.DaliLightSensorBlockDescriptor.ReadingEventOutput).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));
                    var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);

                    // Instance type 4 (light sensor), event information 512.
                    Signal(line, device.ID, 5, 4, 512);
                    Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 1), "the reading raised no event");
                    Thread.Sleep(300);
                    Assert.Equal(1, sink.Events);
                }
            });
        }

        [Fact]
        public void ALightSensorBlockInLuxModeStaysInLuxWhenItsTargetChanges()
        {
            WithLineEngine((systemModel, devices, manager, line, bench) =>
            {
                var first = systemModel.Create(DaliStdInputTypes.DaliStdInputLightSensor, Guid.NewGuid());
                var second = systemModel.Create(DaliStdInputTypes.DaliStdInputLightSensor, Guid.NewGuid());
                using (var observer = new WorkflowModelReferenceObserver(systemModel, null))
                using (var factory = new A.DaliLightSensorDesignTimeBlockFactory(devices, observer, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputLightSensor }, bench.Design, new CallingThread()))
                {
                    bench.Design.RegisterBlockFactory(factory);
                    bench.Runtime.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.DaliGroup.Model.DaliLightSensorDaliGroupRuntimeBlockFactory(systemModel, devices, bench.Design, manager));
                    var sensor = bench.Design.CreateDesignTimeBlock(A.DaliLightSensorBlockDescriptor.Definition, 0, 0, bench.Design.CreateTab("Sensor").TabIdentifier, first.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    sensor.GetProperty(A.DaliLightSensorBlockDescriptor.ValueTypeProperty).Value = DaliLightSensorValueType.Lux;
                    var block = bench.Running<RuntimeBlock>(sensor);

                    sensor.TargetId = second.ID.ToString();

                    // The second sensor's range is 0 to 1000 lux (in percent the maximum would be 100).
                    Assert.Equal(1000.0, Output(block, A.DaliLightSensorBlockDescriptor.MaximumOutput).CurrentValue);
                    // The block now takes the second sensor's readings.
                    Signal(line, second.ID, 5, 4, 512);
                    Assert.True(BlockTestBench.WaitFor(() => Output(block, A.DaliLightSensorBlockDescriptor.ValueOutput).CurrentValue is double lux && lux > 0), "the new target's reading did not reach the block");
                }
            });
        }
    }
}
