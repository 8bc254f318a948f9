using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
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
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.DaliEngine
{
    /// <summary>
    /// The DALI line input blocks (generic, occupancy, push button): each DALI line of the show
    /// that the DALI manager runs is offered as their target, and goes when the line goes.
    /// </summary>
    public class DaliLineInputTargetTests
    {
        [Fact]
        public void EachDaliLineIsATargetOfTheLineInputBlocksUntilItIsRemoved()
        {
            SympholightInitialization.Initialize();
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var layoutModel = new LayoutModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            var engine = new EngineCore(new DesignTimeContent("Content"));
            // As CoreLifetimeManager wires them: the DALI engine module on the set-up and output
            // pipelines, handed to the DALI manager, which it then follows.
            var daliEngine = new DaliEngineModule(new ContentRenderPipeline("Setup", engine), new ContentRenderPipeline("Output", engine), systemModel,
                new ChannelSpecsManager(systemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(systemModel, DaliOsmInputFuncSpec.Class));
            using (var daliInterfaces = new DaliInterfaceRepository(devices, new FunctionalInterfaceProvider()))
            using (var groups = new ChannelGroupSpecsManager(layoutModel))
            {
                var manager = new ExternalDaliManager(systemModel, layoutModel, daliInterfaces, devices, groups, daliEngine, new NoShows(), new DataCollector(), new SympholightCore.AppConfiguration.DateTimeProvider(null, true));
                daliEngine.ExternalDaliManager = manager;
                var workflow = new DesignTimeWorkflowModel();
                var factories = new DesignTimeBlockFactory[]
                {
                    new A.DaliLineInputGenericDesignTimeBlockFactory(workflow, manager),
                    new DaliLineInputOccupancyDesignTimeBlockFactory(workflow, manager),
                    new DaliLineInputPushButtonDesignTimeBlockFactory(workflow, manager)
                };
                foreach (var factory in factories)
                    workflow.RegisterBlockFactory(factory);

                var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                manager.CreateLineEngine(bus, false);

                foreach (var factory in factories)
                {
                    var target = Assert.Single(workflow.AvailableTargetInstances[factory.ManufacturedType]);
                    Assert.Equal(bus.ID.ToString(), target.Id);
                    Assert.Equal("Line 2", target.DisplayName);
                }

                manager.RemoveLineEngine(bus.ID);

                foreach (var factory in factories)
                    Assert.Empty(workflow.AvailableTargetInstances.TryGetValue(factory.ManufacturedType, out var left) ? left : new List<TargetInstance>());
            }
        }
    }
}
