using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;
using Torverex.Base;
using Xunit;

namespace Sympholight.Tests.Workflow
{
    /// <summary>
    /// A workflow template file imported into the show: read back, and brought up to the current
    /// workflow model version by the registered updaters, one version step each.
    /// </summary>
    public class WorkflowTemplateImportTests : IDisposable
    {
        /// <summary>An updater of one model version step, as the program registers 9To10..12To13.</summary>
        private sealed class StepUpdater : IPersistentWorkflowTemplateUpdater
        {
            private readonly int from;

            public StepUpdater(int from)
            {
                this.from = from;
            }

            public ReadOnlyCollection<int> GetSupportedWorkflowModelVersions() => new List<int> { from }.AsReadOnly();

            public ReadOnlyCollection<int> GetSupportedWorkflowTemplateVersions() => new List<int> { 0 }.AsReadOnly();

            public bool UpdateTemplate(ref IPersistentWorkflowTemplate previousTemplate)
            {
                previousTemplate.TargetWorkflowModelVersion = from + 1;
                return true;
            }
        }

        private readonly string file = Path.Combine(Path.GetTempPath(), "SympholightTemplate" + Guid.NewGuid().ToString("N") + ".xml");

        public WorkflowTemplateImportTests()
        {
            SympholightInitialization.Initialize();
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        private void Write(int modelVersion)
        {
            var template = new PersistentWorkflowTemplate { Name = "Lobby", TemplateId = Guid.NewGuid(), TargetWorkflowModelVersion = modelVersion, PersistentWorkflowTemplateVersion = 0 };
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(PersistentWorkflowTemplate)).Serialize(stream, template);
        }

        [Fact]
        public void OlderTemplateIsBroughtUpToTheCurrentModelStepByStep()
        {
            Write(11);
            var importer = new PersistentWorkflowTemplateImporter();
            importer.RegisterWorkflowTemplateUpdater(new StepUpdater(12));
            importer.RegisterWorkflowTemplateUpdater(new StepUpdater(11));

            Assert.True(importer.Import(file, out var template));

            Assert.Equal("Lobby", template.Name);
            Assert.Equal(13, template.TargetWorkflowModelVersion);
            Assert.True(template.HasUnsavedUpdaterChanges);
        }

        [Fact]
        public void TemplateWithAMissingUpdateStepOrOfANewerModelIsRefused()
        {
            var importer = new PersistentWorkflowTemplateImporter();
            importer.RegisterWorkflowTemplateUpdater(new StepUpdater(12));

            Write(11);
            Assert.False(importer.Import(file, out _));

            Write(14);
            Assert.False(importer.Import(file, out _));

            Write(13);
            Assert.True(importer.Import(file, out var current));
            Assert.False(current.HasUnsavedUpdaterChanges);
        }
    }
}
