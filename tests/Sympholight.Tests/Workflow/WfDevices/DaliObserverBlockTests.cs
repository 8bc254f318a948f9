using System;
using System.Linq;
using System.Threading;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks;
using SympholightCore.Workflow.Blocks.Dali.Engine;
using SympholightCore.Workflow.Blocks.Dali.Feedback;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Data;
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
        /// <summary>
        /// A show's DALI manager with one line (not connected) and the models it follows.
        /// </summary>
        private static void WithDaliManager(Action<SystemModel, LayoutModel, ExternalDaliManager, ExternalDaliLine> test)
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
                    test(systemModel, layoutModel, manager, line);
                }
                finally
                {
                    line?.Dispose();
                    manager.Dispose();
                }
            }
        }

        private static void ReportLost(ExternalDaliLine line, byte shortAddress, Guid ballast)
        {
            line.OnDevicesChanged(null, new DaliDevicesEventArgs(DaliDevicesEventArgs.DevicesEventType.DeviceLose, line.LineId,
                DaliProtocolType.Ballast, shortAddress, 255, DaliDeviceType.BallastPowerSupply, false, ballast));
        }

        [Fact]
        public void ALostBallastOfTheShowIsReportedWithItsNameStateAndDetail()
        {
            WithDaliManager((systemModel, layoutModel, manager, line) =>
            {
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
                    ReportLost(line, 5, ballast.ID);

                    Assert.True(BlockTestBench.WaitFor(() => sink.Events == 1), "the observer did not report the lost ballast");
                    string Value(object port) => ((RuntimeDataPort<string>)running.Ports.Single(p => p.PortDescriptor == port)).CurrentValue;
                    Assert.Equal("Spot 5", Value(DevicesDomainModelBlockTypes.NamePort));
                    Assert.Equal("InfoState", Value(DaliObserverBlockType.StatePort));
                    Assert.Equal("DeviceLost", Value(DaliObserverBlockType.DetailsPort));
                }
            });
        }

        [Fact]
        public void AnObserverSetInTheDesignerOnALayoutGroupReportsOnlyTheBallastsOfThatGroup()
        {
            WithDaliManager((systemModel, layoutModel, manager, line) =>
            {
                var inGroup = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                inGroup.Name = "Spot 5";
                var outside = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                outside.Name = "Spot 6";
                var layout = layoutModel.CreateLayout(Guid.NewGuid(), "Floor 1", 2, 1, 1, false);
                var items = layout.AddItems(false, new LayoutItem(inGroup, layout, 0, 0, 0, 0, 0, 0, 1, 1, 1), new LayoutItem(outside, layout, 1, 0, 0, 0, 0, 0, 1, 1, 1));
                layoutModel.CreateGroup(layout, "Stage", Guid.NewGuid(), DaliBallastFuncSpec.Class, false, 0, 0, 0, 0, 0, 0, 0, 0, 0, new[] { items[0] });

                using (var bench = new BlockTestBench())
                using (var factory = new DaliObserverDesignTimeBlockFactory(layoutModel, systemModel, manager))
                {
                    bench.Design.RegisterBlockFactory(factory);
                    bench.Runtime.RegisterBlockFactory(new DaliObserverRuntimeBlockFactory(manager, layoutModel, systemModel));
                    var observer = bench.Place(DaliObserverBlockType.BlockDefinition);
                    Assert.IsType<DaliOutputBlock>(observer);

                    // Choosing the group target offers the layouts and their DALI groups, the first chosen.
                    observer.GetProperty(DaliObserverBlockType.TargetProperty).Value = DaliObserverBlockTarget.DaliGroup;
                    Assert.Equal("Floor 1", ((GuidDescriptionPair)observer.GetProperty(DaliObserverBlockType.LineProperty).Value).Name);
                    Assert.Equal("Stage", ((GuidDescriptionPair)observer.GetProperty(DaliObserverBlockType.GroupProperty).Value).Name);

                    var sinkDesign = bench.Place(BlockTestBench.SinkType);
                    Assert.NotNull(observer.GetPort(DaliObserverBlockType.StateChangedPort).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));
                    var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
                    var name = (RuntimeDataPort<string>)bench.Running<RuntimeBlock>(observer).Ports.Single(p => p.PortDescriptor == DevicesDomainModelBlockTypes.NamePort);

                    ReportLost(line, 6, outside.ID);
                    ReportLost(line, 5, inGroup.ID);

                    Assert.True(BlockTestBench.WaitFor(() => name.CurrentValue == "Spot 5" && sink.Events == 1), "the observer did not report the ballast of its group");
                    Thread.Sleep(200);
                    Assert.Equal(1, sink.Events);
                }
            });
        }

        [Fact]
        public void AnObserverSavedWithALayoutGroupAsItsTargetIsLoadedWithIt()
        {
            WithDaliManager((systemModel, layoutModel, manager, line) =>
            {
                var layout = layoutModel.CreateLayout(Guid.NewGuid(), "Floor 1", 2, 1, 1, false);
                layoutModel.CreateGroup(layout, "Stage", Guid.NewGuid(), DaliBallastFuncSpec.Class, false);
                var spots = layoutModel.CreateGroup(layout, "Spots", Guid.NewGuid(), DaliBallastFuncSpec.Class, false);
                var design = new DesignTimeWorkflowModel();
                var reloaded = new DesignTimeWorkflowModel();
                using (var factory = new DaliObserverDesignTimeBlockFactory(layoutModel, systemModel, manager))
                using (var reloadedFactory = new DaliObserverDesignTimeBlockFactory(layoutModel, systemModel, manager))
                {
                    design.RegisterBlockFactory(factory);
                    var observer = design.CreateDesignTimeBlock(DaliObserverBlockType.BlockDefinition, 0, 0, design.CreateTab("Main").TabIdentifier, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                    observer.GetProperty(DaliObserverBlockType.TargetProperty).Value = DaliObserverBlockTarget.DaliGroup;
                    var group = observer.GetProperty(DaliObserverBlockType.GroupProperty);
                    group.Value = group.AvailableValues.Cast<GuidDescriptionPair>().Single(g => g.Id == spots.ID);
                    var saved = new PersistentModelWriter(design).SaveToPersistentModel();

                    reloaded.RegisterBlockFactory(reloadedFactory);
                    Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(saved));

                    var loaded = reloaded.FindBlockByBlockId(observer.Id);
                    Assert.Equal(DaliObserverBlockTarget.DaliGroup, loaded.GetProperty(DaliObserverBlockType.TargetProperty).Value);
                    Assert.Equal(spots.ID, ((GuidDescriptionPair)loaded.GetProperty(DaliObserverBlockType.GroupProperty).Value).Id);
                }
            });
        }

        [Fact]
        public void TheDeviceChoiceOfTheObserverInTheDesignerFollowsTheDaliDevicesOfTheShow()
        {
            WithDaliManager((systemModel, layoutModel, manager, line) =>
            {
                var first = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                first.Name = "Spot 5";
                var second = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                second.Name = "Spot 6";
                manager.AddDaliDevices(new[] { first, second });

                using (var bench = new BlockTestBench())
                using (var factory = new DaliObserverDesignTimeBlockFactory(layoutModel, systemModel, manager))
                {
                    bench.Design.RegisterBlockFactory(factory);
                    var observer = bench.Place(DaliObserverBlockType.BlockDefinition);
                    observer.GetProperty(DaliObserverBlockType.TargetProperty).Value = DaliObserverBlockTarget.DaliDevice;
                    var device = observer.GetProperty(DaliObserverBlockType.DaliDeviceProperty);
                    Assert.Equal(new[] { "Spot 5", "Spot 6" }, device.AvailableValues.Cast<DaliDevice>().Select(d => d.Name));

                    // A renamed device is renamed in the offered list.
                    second.Name = "Spot 7";
                    Assert.Equal("Spot 7", device.AvailableValues.Cast<DaliDevice>().Last().Name);

                    device.Value = device.AvailableValues.Last();
                    // Another device joins the show and leaves it: the choice stays.
                    var third = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
                    manager.AddDaliDevices(new[] { third });
                    Assert.Equal(second.ID, ((DaliDevice)device.Value).ID);
                    manager.RemoveDaliDevices(new[] { third });
                    // The chosen device leaves the show: the choice is cleared.
                    manager.RemoveDaliDevices(new[] { second });
                    Assert.Null(device.Value);
                    Assert.Equal(new[] { "Spot 5" }, device.AvailableValues.Cast<DaliDevice>().Select(d => d.Name));
                }
            });
        }

        [Fact]
        public void TheObserversStateDetailChoiceInTheDesignerComesRightAfterItsStateKind()
        {
            WithDaliManager((systemModel, layoutModel, manager, line) =>
            {
                using (var bench = new BlockTestBench())
                using (var factory = new DaliObserverDesignTimeBlockFactory(layoutModel, systemModel, manager))
                {
                    bench.Design.RegisterBlockFactory(factory);
                    var observer = bench.Place(DaliObserverBlockType.BlockDefinition);
                    var kind = observer.GetProperty(DaliObserverBlockType.DeviceStateProperty);
                    foreach (var (state, detail) in new (DaliDeviceStateEventArgs.DeviceStateType, object)[] {
                        (DaliDeviceStateEventArgs.DeviceStateType.Info, DaliObserverBlockType.ConnectionStateProperty),
                        (DaliDeviceStateEventArgs.DeviceStateType.Warning, DaliObserverBlockType.WarningStateProperty),
                        (DaliDeviceStateEventArgs.DeviceStateType.Error, DaliObserverBlockType.ErrorStateProperty) })
                    {
                        kind.Value = state;
                        Assert.Same(detail, observer.Properties[observer.Properties.IndexOf(kind) + 1].Descriptor);
                    }
                }
            });
        }

    }
}
