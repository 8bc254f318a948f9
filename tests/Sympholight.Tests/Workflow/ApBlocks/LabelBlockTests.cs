using System;
using System.Linq;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The label block of an ActionPad label as the program's factory makes it, mirrored by the
    /// program's adapter from the designer into the runtime: its text property goes to the label
    /// of the running show, and its text output follows the label.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class LabelBlockTests
    {
        [Fact]
        public void LabelBlockSetsTheTextOfItsLabelAndFollowsIt()
        {
            ActionPadBlockBench.Run(ApLabel.Type, (content, workflow) => new A.ActionPadLabelBlockFactory(content, workflow), (engine, workflow) => new WfbApLabelConfigurationFactory(engine.RuntimeContent, workflow, new NoShows(), engine), (block, runningBlock, instance) =>
            {
                var running = Assert.IsType<WfbApLabelConfiguration>(runningBlock);
                var control = Assert.IsType<A.ApLabelImpl>(instance);
                ActionPadBlockBench.SetProperty(block, A.ActionPadLabelBlockDescriptors.TextInput.Identifier, "Open");

                Assert.True(BlockTestBench.WaitFor(() => control.GetPropertyValue(ApLabel.PropertyText) == "Open"), "the text did not reach the label");

                var current = (RuntimeDataPort<string>)running.FindPort(A.ActionPadLabelBlockDescriptors.TextOutput.Identifier);
                control.SetPropertyValue(ApLabel.PropertyText, "Closed");
                Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "Closed"), "the text output did not follow the label");
            });
        }

        [Fact]
        public void LabelBlockComesBackWithItsLabelAndTextWhenTheShowIsLoaded()
        {
            Torverex.Base.SympholightInitialization.Initialize();
            var content = new DesignTimeContent("Show");
            var label = content.CreateObject(ApLabel.Type);
            var design = new DesignTimeWorkflowModel();
            var reloaded = new DesignTimeWorkflowModel();
            using (var factory = new A.ActionPadLabelBlockFactory(content, design))
            using (var again = new A.ActionPadLabelBlockFactory(content, reloaded))
            {
                design.RegisterBlockFactory(factory);
                reloaded.RegisterBlockFactory(again);
                var block = (DesignTimeBlock)design.CreateDesignTimeBlock(factory.ManufacturedType, 0, 0, design.CreateTab("Main").TabIdentifier, label.ID.ToString(), Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
                ActionPadBlockBench.SetProperty(block, A.ActionPadLabelBlockDescriptors.TextInput.Identifier, "Open");

                Assert.True(new PersistentModelReader(reloaded).LoadFromPersistentModel(new PersistentModelWriter(design).SaveToPersistentModel()));

                var loaded = reloaded.FindBlockByBlockId(block.Id);
                Assert.Equal(label.ID.ToString(), loaded.TargetId);
                Assert.Equal("Open", ((IDesignTimeBlockProperty)loaded.InterchangeableInputs.Single(x => x.Identifier == A.ActionPadLabelBlockDescriptors.TextInput.Identifier).CurrentContent).Value);
            }
        }
    }
}
