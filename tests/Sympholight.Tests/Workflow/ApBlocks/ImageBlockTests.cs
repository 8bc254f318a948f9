using SympholightCore.Workflow.Blocks.Basic;
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The image block of an ActionPad web frame as the program's factory makes it, mirrored by
    /// the program's adapter from the designer into the runtime: its address property goes to the
    /// frame of the running show, and its address output follows the frame.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ImageBlockTests
    {
        [Fact]
        public void ImageBlockSetsTheAddressOfItsFrameAndFollowsIt()
        {
            ActionPadBlockBench.Run(ApIFrame.Type, (content, workflow) => new A.ActionPadIFrameBlockFactory(content, workflow), (engine, workflow) => new ImageBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                var running = Assert.IsType<ImageBlock>(runningBlock);
                var control = Assert.IsType<IFrameControl>(instance);
                ActionPadBlockBench.SetProperty(block, ImageBlockType.UrlInput.Identifier, "http://frame.test/a");

                Assert.True(BlockTestBench.WaitFor(() => control.GetPropertyValue(ApIFrame.PropertyUrl) == "http://frame.test/a"), "the address did not reach the frame");

                var current = (RuntimeDataPort<string>)running.FindPort(ImageBlockType.CurrentUrlPort.Identifier);
                control.UpdatedSource("http://frame.test/b");
                Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "http://frame.test/b"), "the address output did not follow the frame");
            });
        }

        [Fact]
        public void ImageBlockFollowsANewFrameItIsPointedAt()
        {
            ActionPadBlockBench.Run(ApIFrame.Type, (content, workflow) => new A.ActionPadIFrameBlockFactory(content, workflow), (engine, workflow) => new ImageBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                var first = Assert.IsType<IFrameControl>(instance);
                var second = first.Owner.DesignTimeContent.CreateObject(ApIFrame.Type);
                block.TargetId = second.ID.ToString();
                var control = Assert.IsType<IFrameControl>(first.Owner.GetInstance(second.ID));

                var current = (RuntimeDataPort<string>)runningBlock.FindPort(ImageBlockType.CurrentUrlPort.Identifier);
                control.UpdatedSource("http://frame.test/c");
                Assert.True(BlockTestBench.WaitFor(() => current.CurrentValue == "http://frame.test/c"), "the address output did not follow the new frame");
            });
        }
    }
}
