using System;
using System.IO;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Arrangement;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using Torverex.Base;
using Torverex.Base.Data.Arrangement;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.DistributedData;
using Torverex.EDmx;
using Torverex.Sympholight.EDmx;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The system info block as the program's runtime factory makes it, on the shared bench, over
    /// the program's configuration, device manager, engine and show file manager: it names the
    /// system with the configured name's variables filled in, counts the devices, and each second
    /// tells the engine's uptime and the loaded show's sequences.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SystemInfoBlockTests
    {
        [Fact]
        public void TellsTheSystemsNameDevicesAndUptime()
        {
            string root = Path.Combine(Path.GetTempPath(), "SympholightSystemInfo" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                var pool = new InstanceRepositoryPool();
                var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
                var devices = new DevicesManager(new SystemModel(), configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
                var engine = new EngineCore(new DesignTimeContent("Show"));
                var configuration = new SympholightConfiguration { Name = DeviceNameConstants.UserNameVariable + "@" + DeviceNameConstants.MachineNameVariable };

                // the model manager takes the design-time content from the container
                SympholightInitialization.Initialize();
                IoC.BootstrapApplication();
                var models = new ModelLifetimeManager(new SystemModel(), new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                    new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
                var pathHelper = new PathHelper(root, root, root);
                var media = new MediaManager(pathHelper);
                var platform = new PlatformFeaturesPi();
                var scheduler = new WorkflowScheduler();
                var shows = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(media), media,
                    new DateTimeProvider(configuration), platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);
                var factory = new RuntimeSystemInfoBlockFactory(configuration, SympholightHardwareBase.SympholightHd, devices, engine, platform, shows, engine.RuntimeContent);
                using var bench = new BlockTestBench(factory);

                var block = bench.Place(SystemInfoBlock.Type);
                var running = bench.Runtime.FindBlock(block.Id);
                Func<string, object> value = id => ((RuntimeDataPort)running.FindPort(id)).GetCurrentValue();

                Assert.Equal(Environment.UserName + "@" + Environment.MachineName, value(SystemInfoBlock.SystemNamePort.Identifier));
                Assert.Equal("Essentia HD", value(SystemInfoBlock.SystemTypePort.Identifier));
                Assert.Equal(0L, value(SystemInfoBlock.DetectedDevicesCountOutput.Identifier));
                Assert.True(BlockTestBench.WaitFor(() => Equals(value(SystemInfoBlock.TotalPlaybackSequencesOutput.Identifier), 0L) && (long)value(SystemInfoBlock.UptimePort.Identifier) >= 0), "the timer did not report the engine");
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
