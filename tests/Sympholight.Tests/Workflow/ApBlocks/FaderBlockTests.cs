using SympholightCore.ActionPad;
using SympholightCore.Workflow.Blocks;
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The visibility-control block of an ActionPad fader as the program's factory makes it,
    /// mirrored by the program's adapter from the designer into the runtime: its visibility
    /// property goes to the fader of the running show, and its value output follows the fader.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class FaderBlockTests
    {
        [Fact]
        public void FaderBlockHidesItsFaderAndGivesTheFadersValue()
        {
            ActionPadBlockBench.Run(ApSlider.Type, (content, workflow) => new A.ActionPadSliderBlockFactory(content, workflow), (engine, workflow) => new RectVisibilityControlBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                var running = Assert.IsType<RectVisibilityControlBlock>(runningBlock);
                var control = Assert.IsType<ApSliderImpl>(instance);
                ActionPadBlockBench.SetProperty(block, A.ActionPadSliderBlockDescriptors.EnableInput.Identifier, false);

                Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the fader was not hidden");

                var value = (RuntimeDataPort<double>)running.FindPort(A.ActionPadSliderBlockDescriptors.FaderOutput.Identifier);
                control.SetPropertyValue(ApSlider.PropertyFaderValue, 42d);
                Assert.True(BlockTestBench.WaitFor(() => value.CurrentValue == 42d), "the value output did not follow the fader");
            });
        }
    }
}
