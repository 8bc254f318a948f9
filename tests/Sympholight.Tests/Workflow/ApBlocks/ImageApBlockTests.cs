using System;
using System.IO;
using SympholightCore.Workflows.Blocks.ImageAP;
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.MediaLibrary;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The image block of an ActionPad image as the program's factory makes it, mirrored by the
    /// program's adapter from the designer into the runtime: its visibility property goes to the
    /// image of the running show, and its visibility output follows the image.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ImageApBlockTests
    {
        [Fact]
        public void ImageBlockHidesItsImageAndFollowsItsVisibility()
        {
            var library = Path.Combine(Path.GetTempPath(), "imageap-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(library);
            try
            {
                ActionPadBlockBench.Run(ApImage.Type, (content, workflow) => new A.ActionPadImageBlockFactory(content, workflow), (engine, workflow) => new ImageAPBlockDescriptorBase(engine.RuntimeContent, workflow, new MediaManager(library)), (block, runningBlock, instance) =>
                {
                    var running = Assert.IsType<ImageAPBlock>(runningBlock);
                    var control = Assert.IsType<ImageControl>(instance);
                    ActionPadBlockBench.SetProperty(block, BlockDescriptors.ImageAPIsVisible.Identifier, false);

                    Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the image was not hidden");

                    var isVisible = (RuntimeDataPort<bool>)running.FindPort(BlockDescriptors.ImageAPIsVisiblePort.Identifier);
                    control.UpdatedVisible(true);
                    Assert.True(BlockTestBench.WaitFor(() => isVisible.CurrentValue), "the visibility output did not follow the image");
                });
            }
            finally
            {
                Directory.Delete(library, true);
            }
        }
    }
}
