using SympholightCore.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The content block of an ActionPad as the program's factories make it, mirrored by the
    /// program's adapter from the designer into the runtime: its page id selects that page of the
    /// running pad.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ContentBlockTests
    {
        [Fact]
        public void ContentBlockSelectsThePageOfItsPad()
        {
            ActionPadBlockBench.Run(ApContent.Type, (content, workflow) => new A.ActionPadContentBlockFactory(content, workflow), (engine, workflow) => new A.BQB(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                Assert.IsType<A.EQB>(runningBlock);
                var pad = Assert.IsType<ApContentImpl>(instance);
                ActionPadBlockBench.SetProperty(block, A.ITB.bfx.Identifier, "page2");

                Assert.True(BlockTestBench.WaitFor(() => pad.GetPropertyValue(ApContent.PropertyPageId) == "page2"), "the page was not selected");
            });
        }
    }
}
