using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Autofac;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.DistributedData;
using SympholightCore.ShowManagement.Persistence.EDmx;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using Torverex.EDmx;
using Torverex.Sympholight.EDmx;
using Xunit;
using PathHelper = Torverex.Contracts.Internal.PathHelper;
using PersistentModelReader = SympholightCore.Workflow.Model.PersistentModelReader;
using PersistentModelWriter = SympholightCore.Workflow.Model.PersistentModelWriter;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// ModelLifetimeManager takes the show's content from the container, where the program's core
    /// module puts it; registered the same way here while that module is out of the build.
    /// </summary>
    internal sealed class WorkflowShowContentModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(e => new Torverex.Content.Model.DesignTimeContent("Content")).AsSelf().SingleInstance().IfNotRegistered(typeof(Torverex.Content.Model.DesignTimeContent));
        }
    }

    /// <summary>
    /// A workflow saved with the show, loaded into the designer's model while the program runs, and
    /// run: the engine adapter builds the runtime blocks and wires from the loaded model, and a value
    /// set at one block arrives at the connected one.
    /// </summary>
    [Collection("Workflow engine")]
    public class WorkflowShowRunTests : IDisposable
    {
        private static readonly DoublePortDescriptor SensorOut = new DoublePortDescriptor("value", "value", PortDirection.Out);
        private static readonly DoublePortDescriptor AddIn = new DoublePortDescriptor("in", "in", PortDirection.In);
        private static readonly DoublePortDescriptor AddOut = new DoublePortDescriptor("out", "out", PortDirection.Out);
        private static readonly IBlockType SensorType = new BlockType("showrun.sensor", "Sensor", false, new IPortDescriptor[] { SensorOut });
        private static readonly IBlockType AddOneType = new BlockType("showrun.addone", "Add one", false, new IPortDescriptor[] { AddIn, AddOut });

        private sealed class SensorBlock : RuntimeBlock
        {
            public SensorBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, SensorType, id, null, mode, instance)
            {
            }

            public void Emit(double value)
            {
                GetPort<double, double>(SensorOut).SetValueFromOwner(this, value);
            }

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                return true;
            }
        }

        private sealed class AddOneBlock : RuntimeBlock
        {
            public AddOneBlock(RuntimeWorkflowModel owner, INotifyInitialized notify, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, notify, AddOneType, id, null, mode, instance)
            {
            }

            public double Output => GetPort<double, double>(AddOut).CurrentValue;

            protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
            {
                waitingForBlocks = null;
                GetPort<double, double>(AddOut).SetValueFromOwner(this, GetPort<double, double>(AddIn).CurrentValue + 1);
                return true;
            }
        }

        private sealed class RuntimeFactory : RuntimeBlockFactory
        {
            private readonly Func<RuntimeWorkflowModel, INotifyInitialized, Guid, WorkflowScheduleModes, Guid, RuntimeBlock> create;

            public RuntimeFactory(IBlockType type, Func<RuntimeWorkflowModel, INotifyInitialized, Guid, WorkflowScheduleModes, Guid, RuntimeBlock> create)
                : base(type)
            {
                this.create = create;
            }

            internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializationTarget, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
            {
                return create(workflowModel, initializationTarget, blockId, scheduleMode, parentId);
            }
        }

        private sealed class DesignBlock : DesignTimeBlock
        {
            public DesignBlock(IDesignTimeWorkflowModel owner, IBlockType type, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
                : base(owner, type, x, y, tab, id, mode, instance)
            {
            }
        }

        private sealed class DesignFactory : DesignTimeBlockFactory
        {
            public DesignFactory(IBlockType type) : base(type, null)
            {
            }

            public override bool CreatesInstanceBasedBlocks => false;

            internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tab, Guid id, WorkflowScheduleModes mode, Guid instance)
            {
                return new DesignBlock(owner, ManufacturedType, x, y, tab, id, mode, instance);
            }
        }

        private readonly WorkflowScheduler scheduler = new WorkflowScheduler();
        private readonly RuntimeWorkflowModel runtime;

        public WorkflowShowRunTests()
        {
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            scheduler.Initialize();
            runtime = new RuntimeWorkflowModel(scheduler, null);
            runtime.RegisterBlockFactory(new RuntimeFactory(SensorType, (m, n, id, mode, instance) => new SensorBlock(m, n, id, mode, instance)));
            runtime.RegisterBlockFactory(new RuntimeFactory(AddOneType, (m, n, id, mode, instance) => new AddOneBlock(m, n, id, mode, instance)));
        }

        public void Dispose()
        {
            runtime.Clear();
            runtime.Dispose();
            scheduler.Deinitialize();
            IoC.Dispose();
        }

        private static DesignTimeWorkflowModel CreateDesignModel()
        {
            var model = new DesignTimeWorkflowModel();
            model.RegisterBlockFactory(new DesignFactory(SensorType));
            model.RegisterBlockFactory(new DesignFactory(AddOneType));
            return model;
        }

        private static PersistentWorkflowModel SaveAndReadShowFile(IDesignTimeWorkflowModel model)
        {
            var saved = (PersistentWorkflowModel)new PersistentModelWriter(model).SaveToPersistentModel();
            var serializer = new XmlSerializer(typeof(PersistentWorkflowModel));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, saved);
                using (var reader = new StringReader(writer.ToString()))
                    return (PersistentWorkflowModel)serializer.Deserialize(reader);
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        [Fact]
        public void WorkflowLoadedFromTheShowRunsAndPassesValuesOn()
        {
            // The show as the designer saved it: a sensor wired to an add-one block.
            var authored = CreateDesignModel();
            var tab = authored.CreateTab("Main").TabIdentifier;
            var sensor = authored.CreateDesignTimeBlock(SensorType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            var addOne = authored.CreateDesignTimeBlock(AddOneType, 40, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(sensor.GetPort(SensorOut).Connect(addOne.GetPort(AddIn)));
            var showFile = SaveAndReadShowFile(authored);

            // The running program: the adapter watches the designer's model, then the show is loaded.
            var running = CreateDesignModel();
            using (new EngineRuntimeAdapter(running, runtime, true))
            {
                Assert.True(new PersistentModelReader(running).LoadFromPersistentModel(showFile));

                var runtimeSensor = Assert.IsType<SensorBlock>(runtime.FindBlock(sensor.Id));
                var runtimeAddOne = Assert.IsType<AddOneBlock>(runtime.FindBlock(addOne.Id));
                runtimeSensor.Emit(41.0);

                Assert.True(WaitFor(() => runtimeAddOne.Output == 42.0), "the loaded wire did not carry the value");
            }
        }
            /// <summary>
        /// The workflow goes into the show file and comes back through the program's own show file
        /// manager, with the workflow model, reader and writer registered as CoreLifetimeManager
        /// registers them, and the loaded wire carries a value.
        /// </summary>
        [Fact]
        public void WorkflowSavedInTheShowFileComesBackAndRuns()
        {
            var root = Path.Combine(Path.GetTempPath(), "SympholightWorkflowShow" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                var pool = new InstanceRepositoryPool();
                var models = new ModelLifetimeManager(new SystemModel(), new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                    new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
                var pathHelper = new PathHelper(root, root, root);
                var mediaManager = new MediaManager(pathHelper);
                var platform = new PlatformFeaturesPi();
                var showFiles = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                    new DateTimeProvider(new SympholightConfiguration()), platform, scheduler, runtime, null);
                var workflow = models.DesignTimeWorkflowModel;
                showFiles.RegisterModel(workflow);
                showFiles.RegisterModelReader(new PersistentModelReader(workflow));
                showFiles.RegisterModelWriter(new PersistentModelWriter(workflow));
                workflow.RegisterBlockFactory(new DesignFactory(SensorType));
                workflow.RegisterBlockFactory(new DesignFactory(AddOneType));

                var tab = workflow.CreateTab("Main").TabIdentifier;
                var sensor = workflow.CreateDesignTimeBlock(SensorType, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                var addOne = workflow.CreateDesignTimeBlock(AddOneType, 40, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                Assert.NotNull(sensor.GetPort(SensorOut).Connect(addOne.GetPort(AddIn)));
                byte[] show;
                using (var stream = new MemoryStream())
                {
                    Assert.True(showFiles.SaveToStream(stream, false, true));
                    show = stream.ToArray();
                }

                // The saved version history names the program through a hidden format string, so
                // the program would take its own file for a newer one (see ShowFileManagerTests):
                // the file is read as one written before the history was kept.
                var file = XDocument.Load(new MemoryStream(show));
                file.Root.Element("Versions").Remove();
                showFiles.CreateNewShow(false);
                Assert.Empty(workflow.Blocks);

                using (new EngineRuntimeAdapter(workflow, runtime, true))
                {
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(file.ToString())))
                        Assert.Equal(LoadShowResult.Success, showFiles.LoadFromStream(stream, false, false, Path.Combine(root, "Show.smse")));

                    Assert.Equal(2, workflow.Blocks.Count);
                    var runtimeSensor = Assert.IsType<SensorBlock>(runtime.FindBlock(sensor.Id));
                    var runtimeAddOne = Assert.IsType<AddOneBlock>(runtime.FindBlock(addOne.Id));
                    runtimeSensor.Emit(1.5);

                    Assert.True(WaitFor(() => runtimeAddOne.Output == 2.5), "the wire loaded from the show file did not carry the value");
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
