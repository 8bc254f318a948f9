using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;
using SympholightCore.Cooperation.Persistence.CooperationModel;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using Torverex.Base;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.DistributedData;
using Torverex.EDmx;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.EDmx;
using Xunit;
using PathHelper = Torverex.Contracts.Internal.PathHelper;

namespace Sympholight.Tests.Cooperation
{
    /// <summary>
    /// The other instances of a show are saved with it and come back as show elements of the
    /// instances manager when the show is loaded (cooperation model, its reader, writer and
    /// observer registered on the show file manager).
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class CooperationShowTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightCooperationShow" + Guid.NewGuid().ToString("N"));

        public CooperationShowTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        private ShowFileManager CreateShowFileManager(out CooperationModel model, out CooperationManager manager, out InstancesManager instances)
        {
            var pool = new InstanceRepositoryPool();
            var models = new ModelLifetimeManager(new SystemModel(), new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
            var pathHelper = new PathHelper(root, root, root);
            var mediaManager = new MediaManager(pathHelper);
            var platform = new PlatformFeaturesPi();
            var scheduler = new WorkflowScheduler();
            var showFileManager = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                new DateTimeProvider(new SympholightConfiguration()), platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);
            model = new CooperationModel { InstanceUid = Guid.NewGuid() };
            manager = new CooperationManager(model);
            instances = new InstancesManager(model, manager);
            showFileManager.RegisterModel(model);
            showFileManager.RegisterModelReader(new CooperationModelPersistenceReader(model));
            showFileManager.RegisterModelWriter(new CooperationModelPersistenceWriter(model));
            showFileManager.RegisterModelObserver(new CooperationModelObserver(model, instances));
            return showFileManager;
        }

        [Fact]
        public void AnInstanceOfTheShowIsSavedAndComesBackAsShowElementOnLoad()
        {
            var saving = CreateShowFileManager(out var model, out var manager, out _);
            var other = Guid.NewGuid();
            var device = new CooperationDevice(model, Guid.NewGuid(), manager) { HardwareId = other, Name = "Stage right" };
            device.AddAffinity(new FeatureAffinity("RuntimeProperty") { Priority = 250u });
            model.Add(device);
            var show = SaveWithoutHistory(saving);
            var loading = CreateShowFileManager(out var loadedModel, out _, out var instances);
            using (var stream = new MemoryStream(show))
                Assert.Equal(LoadShowResult.Success, loading.LoadFromStream(stream, false, false, Path.Combine(root, "Show.smse")));

            var restored = Assert.Single(loadedModel.CooperationDevices);
            Assert.Equal(device.Guid, restored.Guid);
            Assert.Equal(other, restored.HardwareId);
            Assert.Equal("Stage right", restored.Name);
            // Priorities are capped at 100 on load.
            Assert.Equal(100u, Assert.Single(restored.Affinities.Values).Priority);
            var instance = Assert.Single(instances.GetSympholightInstances());
            Assert.Same(restored, instance.CooperationDevice);
            Assert.True(instance.IsShowElement);
            Assert.Null(instance.LiveDevice);
        }

        [Fact]
        public void LoadingAnotherShowWithCooperationDisabledDropsTheInstancesOfTheFormerShow()
        {
            var saving = CreateShowFileManager(out var model, out var manager, out _);
            model.Add(new CooperationDevice(model, Guid.NewGuid(), manager) { HardwareId = Guid.NewGuid(), Name = "Stage right" });
            var withDevice = SaveWithoutHistory(saving);
            var empty = SaveWithoutHistory(CreateShowFileManager(out _, out _, out _));
            var loading = CreateShowFileManager(out _, out var loadingManager, out var instances);
            Assert.False(loadingManager.IsCooperationEnabled);
            using (var stream = new MemoryStream(withDevice))
                Assert.Equal(LoadShowResult.Success, loading.LoadFromStream(stream, false, false, Path.Combine(root, "Show.smse")));
            Assert.Single(instances.GetSympholightInstances());

            using (var stream = new MemoryStream(empty))
                Assert.Equal(LoadShowResult.Success, loading.LoadFromStream(stream, false, false, Path.Combine(root, "Other.smse")));

            Assert.Empty(instances.GetSympholightInstances());
        }

        /// <summary>
        /// The version history names the writing program through a hidden format string (OPS.K),
        /// so the program refuses its own show with it (see Shows/ShowFileManagerTests).
        /// </summary>
        private static byte[] SaveWithoutHistory(ShowFileManager showFileManager)
        {
            using (var stream = new MemoryStream())
            {
                Assert.True(showFileManager.SaveToStream(stream, false, true));
                var withoutHistory = XDocument.Load(new MemoryStream(stream.ToArray()));
                withoutHistory.Root.Element("Versions").Remove();
                return Encoding.UTF8.GetBytes(withoutHistory.ToString());
            }
        }
    }
}
