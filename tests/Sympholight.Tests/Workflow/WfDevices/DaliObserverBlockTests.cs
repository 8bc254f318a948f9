using System;
using System.Linq;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks;
using SympholightCore.Workflow.Blocks.Dali.Engine;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Devices;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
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

namespace Sympholight.Tests.Workflow.WfDevices
{
    /// <summary>
    /// The DALI observer as the program's runtime factory makes it: a state report of a DALI device
    /// of the show, raised by its DALI line, reaches the running block through the DALI manager.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DaliObserverBlockTests
    {
        [Fact]
        public void ALostBallastOfTheShowIsReportedWithItsNameStateAndDetail()
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var layoutModel = new LayoutModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var engine = new EngineCore(new DesignTimeContent("Content"));
            var daliEngine = new DaliEngineModule(new ContentRenderPipeline("Setup", engine), new ContentRenderPipeline("Output", engine), systemModel,
                new ChannelSpecsManager(systemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(systemModel, DaliOsmInputFuncSpec.Class));
            using (var daliInterfaces = new DaliInterfaceRepository(devices, new FunctionalInterfaceProvider()))
            using (var groups = new ChannelGroupSpecsManager(layoutModel))
            {
                var manager = new ExternalDaliManager(systemModel, layoutModel, daliInterfaces, devices, groups, daliEngine, new NoShows(), new DataCollector(), new SympholightCore.AppConfiguration.DateTimeProvider(null, true));
                daliEngine.ExternalDaliManager = manager;
                ExternalDaliLine line = null;
                try
                {
                    var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                    manager.CreateLineEngine(bus, false);
                    line = manager.GetDaliLine(bus.ID);
                    var ballast = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                    ballast.Name = "Spot 5";

                    using (var bench = new BlockTestBench(new DaliObserverRuntimeBlockFactory(manager, layoutModel, systemModel)))
                    {
                        var observer = bench.Place(DaliObserverBlockType.BlockDefinition);
                        var sinkDesign = bench.Place(BlockTestBench.SinkType);
                        Assert.NotNull(observer.GetPort(DaliObserverBlockType.StateChangedPort).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));
                        var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
                        var running = bench.Running<RuntimeBlock>(observer);

                        // The line engine reports the ballast at short address 5 lost.
                        line.OnDevicesChanged(null, new DaliDevicesEventArgs(DaliDevicesEventArgs.DevicesEventType.DeviceLose, line.LineId,
                            DaliProtocolType.Ballast, 5, 255, DaliDeviceType.BallastPowerSupply, false, ballast.ID));

                        Assert.True(BlockTestBench.WaitFor(() => sink.Events == 1), "the observer did not report the lost ballast");
                        string Value(object port) => ((RuntimeDataPort<string>)running.Ports.Single(p => p.PortDescriptor == port)).CurrentValue;
                        Assert.Equal("Spot 5", Value(DevicesDomainModelBlockTypes.NamePort));
                        Assert.Equal("InfoState", Value(DaliObserverBlockType.StatePort));
                        Assert.Equal("DeviceLost", Value(DaliObserverBlockType.DetailsPort));
                    }
                }
                finally
                {
                    line?.Dispose();
                    manager.Dispose();
                }
            }
        }
    }
}
