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
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base;
using Torverex.Base.Data.Arrangement;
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
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.TemplateTargetUpdater;
using System.Xml.Serialization;
using Torverex.Sympholight.EDmx;
using Xunit;

namespace Sympholight.Tests.ShowManagement
{
    /// <summary>
    /// The workflow model updaters registered with the ShowFileManager as CoreLifetimeManager
    /// registers them, and applied by the ShowFileManager's own update chain.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class WorkflowModelUpdaterTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightWorkflowUpdate" + Guid.NewGuid().ToString("N"));
        private readonly ShowFileManager showFileManager;

        public WorkflowModelUpdaterTests()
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

            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater2To3());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater3To4());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater4To5());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater5To6());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater6To7());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater7To8());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater8To10());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater9To10());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater10To11());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater11To12());
            showFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater12To13());
        }

        public void Dispose()
        {
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A version 2 workflow comes out as version 13 (the version the workflow writer saves):
        /// on the way the old fade-channel block's mode is remapped (10 to 11), and the renamed
        /// block of 11 to 12 gets its new type, its port and the connection into it renamed, and
        /// the new flag property set because the port was there.
        /// </summary>
        [Fact]
        public void AWorkflowModelOfVersion2IsUpdatedToVersion13()
        {
            var fade = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "Torverex.Scripting.Block.FadeChannelUntilEqual",
                Ports = new List<PersistentWorkflowPort>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                Properties = new List<PersistentWorkflowProperty> { new PersistentWorkflowProperty { Identifier = "mode", Value = "Torverex.Scripting.Block.FadeChannelUntilGreater", ValueType = "StringType" } }
            };
            var renamed = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "fVDX9BtFCVoGoBQp2hKrtopG5BH4fulE",
                Properties = new List<PersistentWorkflowProperty>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                Ports = new List<PersistentWorkflowPort>
                {
                    new PersistentWorkflowPort { Identifier = "hmRSBxzst8LcGrZzV0JwXWmBLLG9uMsI", Direction = PortDirection.In, Type = PortClass.DataPort, Mode = PortMode.Passive, ValueType = "StringType", Attributes = new List<PersistentWorkflowModelAttribute>() }
                }
            };
            IPersistentModel model = new PersistentWorkflowModel
            {
                Version = 2,
                Tabs = new List<PersistentWorkflowTab>(),
                SignalFlags = new List<PersistentWorkflowSignalFlag>(),
                Blocks = new List<PersistentWorkflowBlock> { fade, renamed },
                Connections = new List<PersistentWorkflowConnection>
                {
                    new PersistentWorkflowConnection { OutBlockId = fade.Id, OutPortIdentifier = "out", InBlockId = renamed.Id, InPortIdentifier = "hmRSBxzst8LcGrZzV0JwXWmBLLG9uMsI" }
                }
            };

            Assert.True(showFileManager.UpdatePersistentTemplateModelVersion(13, typeof(PersistentWorkflowModel), ref model));

            var updated = (PersistentWorkflowModel)model;
            Assert.Equal(13, updated.Version);
            Assert.Equal("c22f0436-89fa-4135-bafe-8c5c430ffc12", fade.Properties.Single(p => p.Identifier == "mode").Value);
            Assert.Equal("YIYqIpbxy5wnNaV1bH7HP8FOiesukwdk", renamed.Type);
            Assert.Equal("Atlyf21Aps0pD0gISS7x1c0dVZHaX2DK", renamed.Ports[0].Identifier);
            Assert.Equal("Atlyf21Aps0pD0gISS7x1c0dVZHaX2DK", updated.Connections[0].InPortIdentifier);
            Assert.Equal("t3gLZwxigPGCkbfoJoru9ms2JPCvfMhh", renamed.Properties[0].Identifier);
            Assert.Equal("True", renamed.Properties[0].Value);
        }
        /// <summary>
        /// A version 4 DDS assembling block with two fields gets a type, max and min property for
        /// each field, numbered by the field (4 to 5).
        /// </summary>
        [Fact]
        public void EachFieldOfADdsAssemblingBlockGetsItsOwnProperties()
        {
            var dds = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "DdsAssemblingBlock",
                Ports = new List<PersistentWorkflowPort>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                Properties = new List<PersistentWorkflowProperty>
                {
                    new PersistentWorkflowProperty { Identifier = "DdsDefaultValue1", Value = "0", ValueType = "StringType" },
                    new PersistentWorkflowProperty { Identifier = "DdsDefaultValue2", Value = "0", ValueType = "StringType" }
                }
            };
            IPersistentModel model = new PersistentWorkflowModel
            {
                Version = 4,
                Tabs = new List<PersistentWorkflowTab>(),
                SignalFlags = new List<PersistentWorkflowSignalFlag>(),
                Blocks = new List<PersistentWorkflowBlock> { dds },
                Connections = new List<PersistentWorkflowConnection>()
            };

            Assert.True(showFileManager.UpdatePersistentTemplateModelVersion(13, typeof(PersistentWorkflowModel), ref model));

            var identifiers = dds.Properties.Select(p => p.Identifier).ToList();
            Assert.Equal(new[] { "Ddstype1", "Ddsmax1", "Ddsmin1", "Ddstype2", "Ddsmax2", "Ddsmin2" }, identifiers.Skip(2));
        }

        /// <summary>
        /// The time/value schedule of a version 6 human-centric lighting block saved with a
        /// decimal comma is rewritten with the invariant decimal point (6 to 7), so the time/value
        /// pairs parse again.
        /// </summary>
        [Fact]
        public void TheScheduleOfAHumanCentricLightingBlockGetsAnInvariantDecimalPoint()
        {
            var block = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "HumanCentricLighting",
                Ports = new List<PersistentWorkflowPort>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                Properties = new List<PersistentWorkflowProperty>
                {
                    new PersistentWorkflowProperty { Identifier = "IntensityValues", ValueType = "SympholightCore.TimeValueArray", Values = new List<string> { "06:00:00#0,25", "18:30:00#1" } }
                }
            };
            IPersistentModel model = new PersistentWorkflowModel
            {
                Version = 6,
                Tabs = new List<PersistentWorkflowTab>(),
                SignalFlags = new List<PersistentWorkflowSignalFlag>(),
                Blocks = new List<PersistentWorkflowBlock> { block },
                Connections = new List<PersistentWorkflowConnection>()
            };

            Assert.True(showFileManager.UpdatePersistentTemplateModelVersion(13, typeof(PersistentWorkflowModel), ref model));

            Assert.Equal(new[] { "06:00:00#0.25", "18:30:00#1" }, block.Properties[0].Values);
        }

        /// <summary>
        /// A workflow template file targeting model 9 is imported as a model 13 template through
        /// the template updaters as CoreLifetimeManager registers them: the connection into the
        /// removed dynamic input is dropped (9 to 10), the old element vector reducer loses its
        /// mode port and properties (10 to 11) and the renamed block gets its new type and the
        /// new flag set to false (11 to 12).
        /// </summary>
        [Fact]
        public void AWorkflowTemplateOfModel9IsImportedAsModel13()
        {
            var reducer = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "Torverex::Workflow::ElementVectorReducer",
                Properties = new List<PersistentWorkflowProperty> { new PersistentWorkflowProperty { Identifier = "x", Value = "1", ValueType = "Int64Type" } },
                Ports = new List<PersistentWorkflowPort> { new PersistentWorkflowPort { Identifier = "mode", Direction = PortDirection.In, Type = PortClass.DataPort, Mode = PortMode.Passive } },
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>()
            };
            var renamed = new PersistentWorkflowBlock
            {
                Id = Guid.NewGuid(),
                Type = "M6ghjAmeP8QJE58FUnPsgrwG28C0FIa5",
                Properties = new List<PersistentWorkflowProperty>(),
                Ports = new List<PersistentWorkflowPort>(),
                InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>()
            };
            var template = new PersistentWorkflowTemplate
            {
                TargetWorkflowModelVersion = 9,
                Name = "Old",
                Blocks = new List<PersistentWorkflowBlock> { reducer, renamed },
                Connections = new List<PersistentWorkflowConnection>
                {
                    new PersistentWorkflowConnection { OutBlockId = reducer.Id, OutPortIdentifier = "out", InBlockId = renamed.Id, InPortIdentifier = "AdRFpk7wRhaqC1sq4frTQKPSC5anAq3f" }
                },
                SignalFlags = new List<PersistentWorkflowSignalFlag>()
            };
            var file = Path.Combine(root, "Old.template");
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(PersistentWorkflowTemplate)).Serialize(stream, template);
            var importer = new PersistentWorkflowTemplateImporter();
            importer.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater9To10());
            importer.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater10To11());
            importer.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater11To12());
            importer.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater12To13());

            Assert.True(importer.Import(file, out var imported));

            var updated = (PersistentWorkflowTemplate)imported;
            Assert.Equal(13, updated.TargetWorkflowModelVersion);
            Assert.Empty(updated.Connections);
            var updatedReducer = updated.Blocks.Single(b => b.Id == reducer.Id);
            Assert.NotEqual("Torverex::Workflow::ElementVectorReducer", updatedReducer.Type);
            Assert.Empty(updatedReducer.Properties);
            Assert.Empty(updatedReducer.Ports);
            var updatedRenamed = updated.Blocks.Single(b => b.Id == renamed.Id);
            Assert.Equal("rFkBcCZgdN6RUCQgqdeS4PZ71qsIqQdV", updatedRenamed.Type);
            Assert.Equal("t3gLZwxigPGCkbfoJoru9ms2JPCvfMhh", updatedRenamed.Properties[0].Identifier);
            Assert.Equal("False", updatedRenamed.Properties[0].Value);
        }
    }
}
