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
        private readonly ArtNetUniverseRepositorySympholight artNet;
        private readonly StreamingAcnUniverseRepositorySympholight sacn;
        private readonly SynchronizationRepository repository;
        private readonly ShowFileManager showFileManager;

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
            var models = new ModelLifetimeManager(systemModel, new RdmDesignTimeModel(), new ScriptModel(), layoutModel, artNet, sacn, new SequenceRepositorySympholight(pool), false);
            var pathHelper = new PathHelper(root, root, root);
            var mediaManager = new MediaManager(pathHelper);
            var platform = new PlatformFeaturesPi();
            var scheduler = new WorkflowScheduler();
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
        }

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
            Assert.Equal(5, saved.Models.Count);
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
            Assert.Equal(saved.ShowId, showFileManager.ShowId);
            Assert.False(layoutModel.IsDirty);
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
    }
}
