using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SympholightCore.AppConfiguration;
using SympholightCore.Arrangement;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Timing;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using Torverex.EDmx;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.Workflow.GlassTouch
{
    /// <summary>
    /// The workflow model updater 1 to 2 as CoreLifetimeManager registers it, applied by the
    /// ShowFileManager's own update chain to a workflow holding an old GlassTouch block.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public sealed class GlassTouchWorkflowUpdaterTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightGlassTouchUpdate" + Guid.NewGuid().ToString("N"));
        private readonly ShowFileManager showFileManager;

        public GlassTouchWorkflowUpdaterTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            var pool = new InstanceRepositoryPool();
            var models = new ModelLifetimeManager(new SystemModel(), new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
            var pathHelper = new PathHelper(root, root, root);
            var mediaManager = new MediaManager(pathHelper);
            var platform = new PlatformFeaturesPi();
            var scheduler = new WorkflowScheduler();
            showFileManager = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                new DateTimeProvider(new SympholightConfiguration()), platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater1To2());
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A version 1 GlassTouch T6R block gets the block-wide LED setting and one per button that
        /// has a toggle setting (not the play/pause button), all off, so the LEDs behave as in
        /// version 1; a block of another type is left as it was.
        /// </summary>
        [Fact]
        public void AVersion1GlassTouchBlockGetsItsLedPropertiesSwitchedOff()
        {
            PersistentWorkflowBlock Block(string type, params string[] properties) => new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = type,
                Ports = new List<PersistentWorkflowPort>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                Properties = properties.Select(p => new PersistentWorkflowProperty { Identifier = p, Value = "True", ValueType = "BoolType" }).ToList()
            };
            var toggles = new[] { "1", "2", "3" }.Select(GlassTouchBlock.GetIsToggleButtonIdentifier).ToArray();
            var glassTouch = Block(GlassTouchT6RBlock.Type.Identifier, toggles.Concat(new[] { GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton.Identifier, GlassTouchBlock.BeepOnChange.Identifier }).ToArray());
            var other = Block("LogicGate", toggles);
            IPersistentModel model = new PersistentWorkflowModel
            {
                Version = 1,
                Tabs = new List<PersistentWorkflowTab>(),
                SignalFlags = new List<PersistentWorkflowSignalFlag>(),
                Blocks = new List<PersistentWorkflowBlock> { glassTouch, other },
                Connections = new List<PersistentWorkflowConnection>()
            };

            Assert.True(showFileManager.UpdatePersistentTemplateModelVersion(2, typeof(PersistentWorkflowModel), ref model));

            Assert.Equal(2, model.Version);
            var added = glassTouch.Properties.Skip(5).ToDictionary(p => p.Identifier, p => p.Value);
            Assert.Equal(new[] { GlassTouchBlock.LedOnOffRepresentsInternalButtonState.Identifier, "GlassTouchBlock.1.LedOnOffRepresentsInternalButtonState", "GlassTouchBlock.2.LedOnOffRepresentsInternalButtonState", "GlassTouchBlock.3.LedOnOffRepresentsInternalButtonState" }, added.Keys);
            Assert.All(added.Values, v => Assert.Equal("False", v));
            Assert.Equal(3, other.Properties.Count);
        }
    }
}
