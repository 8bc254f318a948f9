using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Autofac;
using SympholightCore.AppConfiguration;
using SympholightCore.Arrangement;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.DistributedData;
using SympholightCore.ShowManagement.Persistence.EDmx;
using SympholightCore.Workflow.Engine;
using Torverex.Base;
using Torverex.Base.Data.Arrangement;
using Torverex.Base.Timing;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using Torverex.EDmx;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.EDmx;
using Xunit;
using SystemModelReader = SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelReader;
using SystemModelWriter = SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelWriter;
using SettingsReader = SympholightCore.AppConfiguration.PersistentModelReader;
using SettingsWriter = SympholightCore.AppConfiguration.PersistentModelWriter;
using WorkflowReader = SympholightCore.Workflow.Model.PersistentModelReader;
using WorkflowWriter = SympholightCore.Workflow.Model.PersistentModelWriter;

namespace Sympholight.Tests.Shows
{
    /// <summary>
    /// ModelLifetimeManager takes the show's content, and the runtime workflow its timer, from the
    /// container, where SympholightCoreModule puts them; while that module is out of the build,
    /// this registers them the same way.
    /// </summary>
    internal sealed class ShowContentTestModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Register(e => new DesignTimeContent("Content")).AsSelf().SingleInstance().IfNotRegistered(typeof(DesignTimeContent));
            builder.RegisterType<ThreadingTimer>().As<ITimer>().IfNotRegistered(typeof(ITimer));
        }
    }

    /// <summary>
    /// The show file through the real ShowFileManager, with the models, readers and writers
    /// registered as CoreLifetimeManager registers them.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class ShowFileManagerTests : IDisposable
    {
        /// <summary>
        /// A repository under one of the names the show file keeps (the program makes none of them
        /// itself), with objects carrying a value and a list.
        /// </summary>
        private sealed class SynchronizationRepository : DistributedRepository<SynchronizationRepository.Entry>
        {
            public SynchronizationRepository(InstanceRepositoryPool pool)
                : base(pool, "__sympholight.beginSynchronization", null, false, 3)
            {
            }

            protected override Entry Construct(string type, string identifier) => new Entry(this, type, identifier);

            public sealed class Entry : DistributedObject
            {
                public Entry(DistributedRepository owner, string type, string identifier)
                    : base(owner, type, identifier)
                {
                    Count = RegisterProperty(nameof(Count), 0);
                    Names = RegisterListProperty<string>(nameof(Names));
                }

                public IDistributedObjectProperty<int> Count { get; }

                public IDistributedObjectListProperty<string> Names { get; }

                protected override bool RequestTypeChange(string newType) => false;
            }
        }

        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightShows" + Guid.NewGuid().ToString("N"));
        private readonly SystemModel systemModel = new SystemModel();
        private readonly LayoutModel layoutModel = new LayoutModel();
        private readonly ShowSettingsContainer settings = new ShowSettingsContainer();
        private readonly ScriptModel scriptModel = new ScriptModel();
        private readonly ModelLifetimeManager models;
        private readonly ArtNetUniverseRepositorySympholight artNet;
        private readonly StreamingAcnUniverseRepositorySympholight sacn;
        private readonly SynchronizationRepository repository;
        private readonly ShowFileManager showFileManager;
        private readonly MediaManager mediaManager;
        private readonly PathHelper pathHelper;
        private readonly WorkflowScheduler scheduler;

        /// <summary>
        /// Runs the transfer's notifications on the calling thread, as the frontend's dispatcher
        /// would run them on its own.
        /// </summary>
        private sealed class CallingThread : Torverex.Contracts.Internal.Threading.ISynchronizationTarget
        {
            public void ExecuteSynchronized(Action action) => action();
        }

        public ShowFileManagerTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            // ModelLifetimeManager takes the design-time content from the container.
            IoC.BootstrapApplication();
            var pool = new InstanceRepositoryPool();
            artNet = new ArtNetUniverseRepositorySympholight(pool);
            sacn = new StreamingAcnUniverseRepositorySympholight(pool);
            repository = new SynchronizationRepository(pool);
            var hub = new DataHubClient(pool);
            models = new ModelLifetimeManager(systemModel, new RdmDesignTimeModel(), scriptModel, layoutModel, artNet, sacn, new SequenceRepositorySympholight(pool), false);
            pathHelper = new PathHelper(root, root, root);
            mediaManager = new MediaManager(pathHelper);
            var platform = new PlatformFeaturesPi();
            scheduler = new WorkflowScheduler();
            showFileManager = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                new DateTimeProvider(new SympholightConfiguration()), platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);

            showFileManager.RegisterModel(systemModel);
            showFileManager.RegisterModel(layoutModel);
            showFileManager.RegisterModel(artNet);
            showFileManager.RegisterModel(sacn);
            showFileManager.RegisterModel(hub);
            showFileManager.RegisterModelReader(new SystemModelReader(systemModel));
            showFileManager.RegisterModelWriter(new SystemModelWriter(systemModel));
            showFileManager.RegisterModelReader(new PersistentLayoutModelReader(layoutModel, systemModel));
            showFileManager.RegisterModelWriter(new PersistentLayoutModelWriter(layoutModel));
            showFileManager.RegisterModelReader(new ArtNetModelReader(artNet));
            showFileManager.RegisterModelWriter(new ArtNetModelWriter(artNet));
            showFileManager.RegisterModelReader(new StreamingAcnModelReader(sacn));
            showFileManager.RegisterModelWriter(new StreamingAcnModelWriter(sacn));
            showFileManager.RegisterModelReader(new DistributedDataModelReader(hub));
            showFileManager.RegisterModelWriter(new PersistentDistributedDataWriter(hub));
            // the show settings, scene, script and workflow models, as CoreLifetimeManager
            // registers them
            showFileManager.RegisterModel(settings);
            showFileManager.RegisterModel(models.SceneModel);
            showFileManager.RegisterModel(scriptModel);
            showFileManager.RegisterModel(models.DesignTimeWorkflowModel);
            showFileManager.RegisterModelReader(new SettingsReader(settings));
            showFileManager.RegisterModelWriter(new SettingsWriter(settings));
            showFileManager.RegisterModelReader(new PersistentSceneModelReader(models.SceneModel, layoutModel, models.DesignTimeContent));
            showFileManager.RegisterModelWriter(new PersistentSceneModelWriter(models.SceneModel));
            showFileManager.RegisterModelReader(new PersistentScriptModelReader(scriptModel));
            showFileManager.RegisterModelWriter(new PersistentScriptModelWriter(scriptModel));
            showFileManager.RegisterModelReader(new WorkflowReader(models.DesignTimeWorkflowModel));
            showFileManager.RegisterModelWriter(new WorkflowWriter(models.DesignTimeWorkflowModel));
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        private void FillShow()
        {
            var layout = layoutModel.CreateLayout(Guid.NewGuid(), "Stage", 2, 250, 250, false);
            layout.AddItems(true, new LayoutLabel(layout, "Bar", "", 100, 20, Guid.Empty, 1, 2, 0, 0, 0, 0)
            {
                ForegroundColor = new ProPhotoColor(1f, 1f, 1f, 1f),
                BackgroundColor = new ProPhotoColor(0f, 0f, 0f, 1f)
            });
            artNet.CreateUniverse(3, Guid.NewGuid(), IPAddress.Parse("10.1.2.3"), true);
            sacn.CreateUniverse(12, Guid.NewGuid(), null, false);
            var entry = repository.Create("entry", "a");
            entry.Count.Value = 5;
            entry.Names.Value = new[] { "x", "y" };
            settings.SaveSetting("StageName", "Hall 2");
            scriptModel.AddScript(ScriptId, "public class Blink { }");
        }

        private static readonly Guid ScriptId = Guid.NewGuid();

        private byte[] Save()
        {
            using (var stream = new MemoryStream())
            {
                Assert.True(showFileManager.SaveToStream(stream, false, true));
                return stream.ToArray();
            }
        }

        private LoadShowResult Load(byte[] show)
        {
            using (var stream = new MemoryStream(show))
                return showFileManager.LoadFromStream(stream, false, false, Path.Combine(root, "Show.smse"));
        }

        /// <summary>
        /// A saved show holds every registered model. Its version history names the program that
        /// wrote it through a hidden format string (OPS.K(154792)), so the program takes its own
        /// show for one of a newer version and refuses it. Without the history, as shows of versions
        /// before the history was kept were written, every model comes back.
        /// </summary>
        [Fact]
        public void ShowIsSavedAndEveryModelComesBackOnLoad()
        {
            FillShow();
            var show = Save();

            var saved = PersistentShowFile.FromXml(new MemoryStream(show));
            Assert.Equal(9, saved.Models.Count);
            Assert.Equal(LoadShowResult.IncompatibleShowVersion, Load(show));
            Assert.Empty(layoutModel.Layouts);

            var withoutHistory = XDocument.Load(new MemoryStream(show));
            withoutHistory.Root.Element("Versions").Remove();
            Assert.Equal(LoadShowResult.Success, Load(Encoding.UTF8.GetBytes(withoutHistory.ToString())));

            var label = Assert.IsType<LayoutLabel>(Assert.Single(Assert.Single(layoutModel.Layouts).Elements));
            Assert.Equal("Bar", label.Text);
            var universe = Assert.Single(artNet.Objects);
            Assert.Equal(3, universe.UniverseId.Value);
            Assert.Equal("10.1.2.3", new IPAddress(universe.UnicastIp.Value).ToString());
            Assert.True(universe.UseCredit.Value);
            // sACN without a destination sends to all: no unicast address
            Assert.Equal(0u, Assert.Single(sacn.Objects).UnicastIp.Value);
            var restored = Assert.Single(repository.Objects);
            Assert.Equal("a", restored.Identifier);
            Assert.Equal(5, restored.Count.Value);
            Assert.Equal(new[] { "x", "y" }, restored.Names.Value);
            Assert.True(settings.TryGetValue("StageName", out string stageName));
            Assert.Equal("Hall 2", stageName);
            var script = Assert.Single(scriptModel.Scripts);
            Assert.Equal(ScriptId, script.Id);
            Assert.Equal("public class Blink { }", script.Code);
            Assert.Equal(saved.ShowId, showFileManager.ShowId);
            Assert.False(layoutModel.IsDirty);
        }

        /// <summary>
        /// A script that cannot be packed (here one without code) fails the save, so it is not
        /// silently left out of the saved show.
        /// </summary>
        [Fact]
        public void AScriptThatCannotBePackedFailsTheSave()
        {
            FillShow();
            scriptModel.AddScript(Guid.NewGuid(), null);

            using (var stream = new MemoryStream())
                Assert.False(showFileManager.SaveToStream(stream, false, true));
        }

        /// <summary>
        /// A show exported with its media is a package (media library, effect templates, fixture
        /// library and the show) written beside the target first and moved over it once saved;
        /// loaded again as a show with media, its effect templates go to the template directory
        /// and its models come back (with the version history taken out, see above).
        /// </summary>
        [Fact]
        public void ShowExportedWithMediaLoadsBack()
        {
            FillShow();
            var file = Path.Combine(root, "Export.smsm");
            var template = new SympholightCore.ShowManagement.Persistence.EffectTemplates.PersistentEffectTemplate { Name = "Chase", Id = Guid.NewGuid(), Models = new System.Collections.Generic.List<PersistentModel>() };
            var exporter = new AsynchShowExporter(showFileManager, file, new System.Collections.Generic.List<object> { template });

            exporter.Export();

            Assert.True(exporter.Success);
            Assert.True(exporter.CoreSCompatible);
            Assert.False(File.Exists(file + ".SAVING"));
            byte[] show;
            using (var package = Ionic.Zip.ZipFile.Read(file))
            using (var entry = new MemoryStream())
            {
                package["Show.smes"].Extract(entry);
                show = entry.ToArray();
            }
            Assert.Equal(LoadShowResult.IncompatibleShowVersion, showFileManager.LoadFromFile(file));

            var withoutHistory = XDocument.Load(new MemoryStream(show));
            withoutHistory.Root.Element("Versions").Remove();
            using (var package = Ionic.Zip.ZipFile.Read(file))
            {
                package.UpdateEntry("Show.smes", Encoding.UTF8.GetBytes(withoutHistory.ToString()));
                package.Save();
            }
            string templateEntry;
            using (var package = Ionic.Zip.ZipFile.Read(file))
                templateEntry = Assert.Single(package.EntryFileNames, name => name.StartsWith("Chase", StringComparison.Ordinal));
            Assert.Equal(LoadShowResult.Success, showFileManager.LoadFromFile(file));
            Assert.Equal("Bar", Assert.IsType<LayoutLabel>(Assert.Single(Assert.Single(layoutModel.Layouts).Elements)).Text);
            Assert.Equal(ScriptId, Assert.Single(scriptModel.Scripts).Id);
            // the template directory's name is a hidden string (OPS.K(168342))
            var templates = pathHelper.GetPath(RootPathKind.AppDataPath, VersionedPath.Versioned, A.OPS.K(168342));
            Assert.True(File.Exists(Path.Combine(templates, templateEntry)));
        }

        /// <summary>
        /// The master sends its current show to the backup slave as multipart uploads to the
        /// slave's web server (media library, media, fixture library, show). The upload addresses
        /// are hidden strings (OPS.K(148192) and on), so the first upload, the media library's,
        /// is refused before any connection is made and the transfer reports the failure.
        /// </summary>
        [Fact]
        public void ShowTransferToTheBackupPartnerStopsOnTheHiddenUploadAddress()
        {
            FillShow();
            var transfer = new SympholightCore.Utils.ShowFileTransferUtil(new CallingThread(), showFileManager, mediaManager);
            string failure = null;
            var failed = new System.Threading.ManualResetEventSlim();
            var steps = new System.Collections.Concurrent.ConcurrentQueue<string>();
            transfer.ProgressDescriptionChanged += (sender, e) => steps.Enqueue(e.Data);
            transfer.ShowTransferFailed += (sender, e) =>
            {
                failure = e.Message;
                failed.Set();
            };

            transfer.UploadCurrentShow(IPAddress.Loopback, 1, "admin", "secret");

            Assert.True(failed.Wait(TimeSpan.FromSeconds(20)));
            Assert.False(string.IsNullOrEmpty(failure));
            // the step reached: the media library upload (its description is hidden as well)
            Assert.Contains("148095", steps);
            transfer.Cancel();
        }

        /// <summary>
        /// A transfer that failed is reported once as failed and not afterwards as canceled too.
        /// </summary>
        [Fact]
        public void AFailedShowTransferIsNotAlsoReportedAsCanceled()
        {
            FillShow();
            var transfer = new SympholightCore.Utils.ShowFileTransferUtil(new CallingThread(), showFileManager, mediaManager);
            var failed = new System.Threading.ManualResetEventSlim();
            var canceled = new System.Threading.ManualResetEventSlim();
            transfer.ShowTransferFailed += (sender, e) => failed.Set();
            transfer.ShowTransferCanceled += (sender, e) => canceled.Set();

            transfer.UploadCurrentShow(IPAddress.Loopback, 1, "admin", "secret");

            Assert.True(failed.Wait(TimeSpan.FromSeconds(20)));
            // the progress timer ticks every 200 ms
            Assert.False(canceled.Wait(TimeSpan.FromSeconds(1)), "the failed transfer was also reported as canceled");
        }

        /// <summary>
        /// A show whose layout model was written in version 4 is carried to the current version
        /// by the registered updaters while it loads (4 to 5 makes every layer and element
        /// visible, 5 to 6 sorts the RGB and RGBW devices), and then read as a current one.
        /// </summary>
        [Fact]
        public void OlderLayoutModelIsUpdatedOnLoad()
        {
            FillShow();
            var old = PersistentShowFile.FromXml(new MemoryStream(Save()));
            old.Versions = null;
            var layouts = old.Models.OfType<SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutModel>().Single();
            layouts.Version = 4;
            layouts.Layouts[0].IsVisible = LayoutRootLayers.Venue;
            layouts.Layouts[0].Labels[0].Preview = false;
            byte[] show;
            using (var stream = new MemoryStream())
            {
                old.SaveToXml(stream);
                show = stream.ToArray();
            }
            Assert.NotEqual(LoadShowResult.Success, Load(show));

            showFileManager.RegisterModelUpdater(new SympholightCore.ShowManagement.Persistence.LayoutModel.LayoutNextToSurfaceVersionUpdater());
            showFileManager.RegisterModelUpdater(new SympholightCore.ShowManagement.Persistence.LayoutModel.NotAllLayersVisibleByDefaultUpdater());
            showFileManager.RegisterModelUpdater(new SympholightCore.ShowManagement.Persistence.LayoutModel.RgbwIntegrationUpdater(systemModel));

            Assert.Equal(LoadShowResult.Success, Load(show));
            var layout = Assert.Single(layoutModel.Layouts);
            Assert.Equal(LayoutRootLayers.Aim | LayoutRootLayers.Effect, layout.IsVisible);
            Assert.True(Assert.IsType<LayoutLabel>(Assert.Single(layout.Elements)).IsVisible);
        }

        /// <summary>
        /// A saved layout read again into the show that holds it is filled, not added a second
        /// time.
        /// </summary>
        [Fact]
        public void ALayoutReadIntoTheShowThatHoldsItIsNotAddedTwice()
        {
            FillShow();
            var saved = PersistentShowFile.FromXml(new MemoryStream(Save()));
            var layouts = saved.Models.OfType<SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutModel>().Single();

            Assert.True(new PersistentLayoutModelReader(layoutModel, systemModel).AddPersistentLayout(layouts.Layouts[0], out var layout));

            Assert.Same(layout, Assert.Single(layoutModel.Layouts));
        }

        /// <summary>
        /// Every show loaded is kept as "&lt;name&gt;.smsa" in the auto-save directory, the copy the
        /// program restores at its next start; loaded from there it comes back (version history
        /// taken out, see above).
        /// </summary>
        [Fact]
        public void LoadedShowIsKeptForTheNextStartAndRestoresFromThere()
        {
            FillShow();
            var withoutHistory = XDocument.Load(new MemoryStream(Save()));
            withoutHistory.Root.Element("Versions").Remove();
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(withoutHistory.ToString())))
                Assert.Equal(LoadShowResult.Success, showFileManager.LoadFromStream(stream, false, false, Path.Combine(root, "Gala.smes")));

            var kept = Path.Combine(showFileManager.AutoSaveDirectory, "Gala.smsa");
            Assert.Equal(kept, Assert.Single(Directory.GetFiles(showFileManager.AutoSaveDirectory)));
            showFileManager.CreateNewShow(false);
            Assert.Empty(layoutModel.Layouts);

            Assert.Equal(LoadShowResult.Success, showFileManager.LoadFromFile(kept));
            Assert.Equal("Bar", Assert.IsType<LayoutLabel>(Assert.Single(Assert.Single(layoutModel.Layouts).Elements)).Text);
            Assert.True(File.Exists(kept));
        }

        /// <summary>
        /// A Patchelor document is imported into the show as a patch: its controllers become
        /// devices of the system model under the types their models name.
        /// </summary>
        [Fact]
        public void PatchelorControllerIsImportedIntoTheShow()
        {
            // the device types the start registers with the system model
            new Torverex.Devices.Repository.SystemDeviceTypeRegistration(systemModel).RegisterSystemModelTypes();
            var document = Path.Combine(root, "Venue.xml");
            File.WriteAllText(document, "<Patchelor><Config><Controller Model=\"Symphony Pro DMX\" Name=\"Stage left\" /></Config></Patchelor>");

            var result = new PatchelorDocImporter(systemModel, layoutModel, showFileManager).Import(document);

            Assert.Equal(LoadShowResult.Success, result);
            var device = Assert.Single(systemModel.Devices);
            Assert.Equal(Torverex.Devices.Interfaces.Protocols.ENet.Topology.SymplNodeTypes.SymplProDmx.Name, device.Type.Name);
        }

        /// <summary>
        /// A patch holds only the models handed to the save (the main window's patch export hands
        /// the system, layout and wire models). As written, its version history makes the import
        /// refuse it, as a show is refused (see above); without the history it is merged into the
        /// open show, whose other models stay.
        /// </summary>
        [Fact]
        public void ExportedPatchIsMergedIntoTheOpenShow()
        {
            FillShow();
            var file = Path.Combine(root, "Stage" + ShowFileManager.FileExtensionPatchOnly);
            File.WriteAllBytes(file, SavePatch());
            var patch = PersistentShowFile.FromXml(new MemoryStream(File.ReadAllBytes(file)));
            Assert.Equal(2, patch.Models.Count);
            showFileManager.CreateNewShow(false);
            artNet.CreateUniverse(7, Guid.NewGuid(), null, false);
            Assert.Equal(LoadShowResult.IncompatibleShowVersion, showFileManager.LoadFromFile(file));

            patch.Versions = null;
            using (var stream = File.Create(file))
                patch.SaveToXml(stream);

            Assert.Equal(LoadShowResult.Success, showFileManager.LoadFromFile(file));

            Assert.Equal("Bar", Assert.IsType<LayoutLabel>(Assert.Single(Assert.Single(layoutModel.Layouts).Elements)).Text);
            Assert.Equal(7, Assert.Single(artNet.Objects).UniverseId.Value);
        }

        private byte[] SavePatch()
        {
            using (var stream = new MemoryStream())
            {
                Assert.True(showFileManager.SaveToStream(stream, false, false, null, new IEditableModel[] { systemModel, layoutModel }));
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A damaged file is refused as of an unknown format, and the program goes on with an
        /// empty show.
        /// </summary>
        [Fact]
        public void DamagedShowIsRefusedAndTheShowIsEmptied()
        {
            FillShow();
            var show = Save();

            Assert.Equal(LoadShowResult.InvalidFileFormat, Load(show.Take(show.Length / 2).ToArray()));

            Assert.Empty(layoutModel.Layouts);
            Assert.Empty(artNet.Objects);
            Assert.Null(showFileManager.ShowName);
            Assert.Equal(ShowFileManager.InvalidSaveDate, showFileManager.ShowSaveTimestamp);
        }

        /// <summary>
        /// A load that fails on a damaged file still ends as every load does: the workflow
        /// scheduler, paused for the load, runs again, and FinishLoad is raised.
        /// </summary>
        [Fact]
        public void DamagedShowStillEndsTheLoad()
        {
            FillShow();
            var show = Save();
            var finished = 0;
            showFileManager.FinishLoad += (sender, e) => finished++;
            scheduler.Resume();
            try
            {
                Load(show.Take(show.Length / 2).ToArray());

                Assert.True(scheduler.IsActive);
                Assert.Equal(1, finished);
            }
            finally
            {
                scheduler.Pause();
            }
        }
    }
}
