using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using ENetControllerStandIn;
using Sympholight.Tests.Devices;
using Sympholight.Tests.Protocols;
using SympholightCore.AppConfiguration;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Blocks.DaliGroup.Engine;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Devices;
using Torverex.Controllers.DeviceManagement;
using Torverex.Dali;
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

namespace Sympholight.Tests.Workflow.WfDaliGroup
{
    /// <summary>
    /// The DALI group block as the program's design and runtime factories make it: a level on its arc value
    /// input goes through the DALI manager to the ballasts of the show's DALI group on the line.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DaliGroupBlockTests
    {
        [Fact]
        public void ALevelOnTheGroupBlockReachesTheBallastsOfTheGroup()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var layoutModel = new LayoutModel();
            using (var network = new StandInNetwork())
            using (var standIn = network.StartController("Stage left"))
            {
                var first = new DaliBallastStandIn(3);
                var second = new DaliBallastStandIn(17);
                var outside = new DaliBallastStandIn(63);
                standIn.DaliLines[1] = new List<DaliBallastStandIn> { first, second, outside };

                using (var layer = new ControllerLayer(network, 1))
                using (var daliInterfaces = new DaliInterfaceRepository(layer.Manager, new FunctionalInterfaceProvider()))
                using (var groups = new ChannelGroupSpecsManager(layoutModel))
                {
                    daliInterfaces.Initialize();
                    var systemModel = layer.SystemModel;
                    var engine = new EngineCore(new DesignTimeContent("Content"));
                    var daliEngine = new DaliEngineModule(new ContentRenderPipeline("Setup", engine), new ContentRenderPipeline("Output", engine), systemModel,
                        new ChannelSpecsManager(systemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(systemModel, DaliOsmInputFuncSpec.Class));
                    var manager = new ExternalDaliManager(systemModel, layoutModel, daliInterfaces, layer.Manager, groups, daliEngine, new NoShows(), new DataCollector(), new DateTimeProvider(null, true));
                    var observer = new WorkflowModelReferenceObserver(systemModel, new NoShows());
                    ExternalDaliLine line = null;
                    try
                    {
                        var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                        manager.CreateLineEngine(bus, true);
                        line = manager.GetDaliLine(bus.ID);
                        line.Connect(1, Assert.Single(daliInterfaces.Interfaces), null);

                        // The show: ballasts 3 and 17 of the line, added as the DALI model observer adds
                        // new devices, in the DALI group "Stage". The device functions that would carry a
                        // layout group's members to the DALI manager are not modelled
                        // (BusInterface.Functions is empty), so the group is set on the manager's engine
                        // as its channel group handler does.
                        var ballasts = new[] { Ballast(systemModel, line.LineId, 3), Ballast(systemModel, line.LineId, 17) };
                        manager.AddDaliDevices(ballasts);
                        foreach (var ballast in ballasts)
                            line.AddDevice(ballast);
                        var groupId = Guid.NewGuid();
                        var daliManager = (DaliManager)typeof(ExternalDaliManager).GetField("_externalDaliManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                        daliManager.AddVirtualGroup(groupId, "Stage", false);
                        daliManager.UpdateVirtualGroupMembers(groupId, new HashSet<Guid> { ballasts[0].ID, ballasts[1].ID }, false);

                        using (var bench = new BlockTestBench())
                        {
                            bench.Design.RegisterBlockFactory(new A.DaliGroupBlockFactory(layoutModel, systemModel, manager, bench.Design, observer));
                            bench.Runtime.RegisterBlockFactory(new DaliGroupRuntimeBlockFactory(bench.Design, manager));
                            var source = bench.Place(BlockTestBench.SourceType);
                            var block = (DesignTimeBlock)bench.Design.CreateDesignTimeBlock(DaliGroupBlock.Type, 300, 0, bench.Design.CreateTab("Group").TabIdentifier, groupId.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                            Assert.NotNull(source.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(DaliGroupBlock.ArcValueIn.PortDescriptor)));
                            Assert.NotNull(bench.Running<RuntimeBlock>(block));

                            // The scan reads the ballasts' levels: the group's ballasts are ready.
                            line.StartScan();
                            bench.Running<BlockTestBench.SourceBlock>(source).Emit(100.0);

                            Assert.True(BlockTestBench.WaitFor(() => first.Level == 254 && second.Level == 254), "the group's ballasts did not get the level");
                            Assert.NotEqual(254, outside.Level);
                        }
                    }
                    finally
                    {
                        line?.Dispose();
                        observer.Dispose();
                        manager.Dispose();
                    }
                }
            }
        }

        [Fact]
        public void TheBallastGroupsOfTheLayoutsAreTheTargetsOfTheGroupBlockNamedAfterLayoutAndGroup()
        {
            Torverex.Base.SympholightInitialization.Initialize();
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
            using (var observer = new WorkflowModelReferenceObserver(systemModel, new NoShows()))
            {
                var manager = new ExternalDaliManager(systemModel, layoutModel, daliInterfaces, devices, groups, daliEngine, new NoShows(), new DataCollector(), new DateTimeProvider(null, true));
                var design = new DesignTimeWorkflowModel();
                var factory = new A.DaliGroupBlockFactory(layoutModel, systemModel, manager, design, observer);
                try
                {
                    design.RegisterBlockFactory(factory);
                    var layout = layoutModel.CreateLayout(Guid.NewGuid(), "Floor 1", 2, 1, 1, false);
                    var stage = layoutModel.CreateGroup(layout, "Stage", Guid.NewGuid(), DaliBallastFuncSpec.Class, false);
                    // A group of input devices is no target of the block.
                    layoutModel.CreateGroup(layout, "Sensors", Guid.NewGuid(), DaliOsmInputFuncSpec.Class, false);

                    List<TargetInstance> targets;
                    Assert.True(design.AvailableTargetInstances.TryGetValue(DaliGroupBlock.Type, out targets));
                    var target = Assert.Single(targets);
                    Assert.Equal(stage.ID.ToString(), target.Id);
                    Assert.Equal("Floor 1/Stage", target.DisplayName);

                    layout.Name = "Floor 2";
                    Assert.Equal("Floor 2/Stage", Assert.Single(design.AvailableTargetInstances[DaliGroupBlock.Type]).DisplayName);
                }
                finally
                {
                    factory.Dispose();
                    manager.Dispose();
                }
            }
        }

        private static Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice Ballast(SystemModel systemModel, Guid lineId, byte shortAddress)
        {
            var ballast = systemModel.Create(DaliBallastType.DaliBallast, Guid.NewGuid());
            ((BusInterface) ballast.BusInterfaces[0]).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
                new DaliDeviceAddress(lineId, DaliProtocolType.Ballast, shortAddress, 255));
            return ballast;
        }
    }
}
