using System.Linq;
using SympholightCore.ActionPad;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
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
            ActionPadBlockBench.Run(ApContent.Type, (content, workflow) => new A.ActionPadContentBlockFactory(content, workflow), (engine, workflow) => new A.ActionPadContentRuntimeBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                Assert.IsType<A.ActionPadContentRuntimeBlock>(runningBlock);
                var pad = Assert.IsType<ApContentImpl>(instance);
                ActionPadBlockBench.SetProperty(block, A.ActionPadContentBlockDescriptors.PageIdInput.Identifier, "page2");

                Assert.True(BlockTestBench.WaitFor(() => pad.GetPropertyValue(ApContent.PropertyPageId) == "page2"), "the page was not selected");
            });
        }

        [Fact]
        public void ContentBlockEventsGoToTheFirstPreviousNextAndLastPage()
        {
            ActionPadBlockBench.Run(ApContent.Type, (content, workflow) => new A.ActionPadContentBlockFactory(content, workflow), (engine, workflow) => new A.ActionPadContentRuntimeBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                var pad = (ApContentImpl)instance;
                var spec = (DesignTimeContentObject)pad.DesignTimeObjectIdentificator;
                var pages = Enumerable.Range(0, 3).Select(i => spec.Owner.CreateObject(ApTab.Type)).ToList();
                ((ObjectRefCollectionDesignTimeProperty)spec.GetProperty(ApContent.PropertyItems)).ReplaceCollection(pages);
                System.Action<EventInPortDescriptor, int> expect = (port, page) =>
                {
                    ((RuntimeEventInPort)runningBlock.FindPort(port.Identifier)).ReceiveEvent(null);
                    Assert.True(BlockTestBench.WaitFor(() => pad.GetPropertyValue(ApContent.PropertyPageId) == pages[page].GetPropertyValue(BaseContentClass.PropertyIdentifier)), port.Identifier + " did not select page " + page);
                };

                expect(A.ActionPadContentBlockDescriptors.FirstPageInput, 0);
                expect(A.ActionPadContentBlockDescriptors.NextPageInput, 1);
                expect(A.ActionPadContentBlockDescriptors.LastPageInput, 2);
                expect(A.ActionPadContentBlockDescriptors.PreviousPageInput, 1);
            });
        }
    }
}
