using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence;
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

namespace Sympholight.Tests.DaliGroups
{
    /// <summary>
    /// The DALI model observer CoreLifetimeManager starts: the DALI lines of the show become lines
    /// of the DALI manager, which scripts reach through the DALI access provider.
    /// </summary>
    public class DaliShowLinesTests
    {
        [Fact]
        public void TheDaliLinesOfTheShowReachTheManagerAndTheAccessProvider()
        {
            // As the program's start does first: the loggers' repositories (the manager's is named).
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
            {
                var manager = new ExternalDaliManager(systemModel, layoutModel, daliInterfaces, devices, groups, daliEngine, new NoShows(), new DataCollector(), new SympholightCore.AppConfiguration.DateTimeProvider(null, true));
                var bus = systemModel.Create(DaliLineBus.Type, Guid.NewGuid(), -1, "Line 2");
                var observer = new A.DaliModelObserver(systemModel, manager);
                var access = new DaliAccessProvider { DaliManager = manager };
                try
                {
                    observer.Activate();

                    var line = Assert.Single(manager.GetDaliLines());
                    Assert.Equal(bus.ID, line.LineId);
                    Assert.Equal(1, access.LinesCount);
                    Assert.Equal(bus.ID, access.LinesGetByIdentifier("Line 2").Id);
                    Assert.Equal("Line 2", Assert.Single(access.LinesGetAllLines()).DisplayName);
                    Assert.Null(access.LinesGetById(Guid.NewGuid()));
                }
                finally
                {
                    observer.Deactivate();
                    manager.Dispose();
                }
            }
        }
    }
}
