using SympholightCore.ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Configuration;
using Torverex.Content.ActionPad.Controls.ContentModel;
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
            ActionPadBlockBench.Run(WApLabelConfiguration.Instance, ApLabel.Type, (engine, workflow) => new WfbApLabelConfigurationFactory(engine.RuntimeContent, workflow, new NoShows(), engine), (block, runningBlock, instance) =>
            {
                var running = Assert.IsType<WfbApLabelConfiguration>(runningBlock);
                var control = Assert.IsType<A.RLS>(instance);
                ActionPadBlockBench.SetProperty(block, WApLabelConfiguration.Text.Identifier, "Open");

                Assert.True(BlockTestBench.WaitFor(() => control.GetPropertyValue(ApLabel.PropertyText) == "Open"), "the text did not reach the label");

                var current = (RuntimeDataPort<string>)running.FindPort(WApLabelConfiguration.TextOutput.Identifier);
                control.SetPropertyValue(ApLabel.PropertyText, "Closed");
                Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "Closed"), "the text output did not follow the label");
            });
        }
    }
}
