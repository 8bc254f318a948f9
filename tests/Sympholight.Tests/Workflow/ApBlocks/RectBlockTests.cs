using SympholightCore.ActionPad;
using SympholightCore.Workflow.Blocks.Basic;
using SympholightCore.Workflow.Engine;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The rectangle block of an ActionPad colour picker wheel as the program's factory makes it,
    /// mirrored by the program's adapter from the designer into the runtime: its visibility
    /// property goes to the picker of the running show, and its colour outputs follow the picker.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RectBlockTests
    {
        [Fact]
        public void RectBlockHidesItsPickerAndGivesThePickersColour()
        {
            ActionPadBlockBench.Run(ApColorPickerWheel.Type, (content, workflow) => new A.ActionPadColorPickerWheelBlockFactory(content, workflow), (engine, workflow) => new RectBlockFactory(engine.RuntimeContent, workflow), (block, runningBlock, instance) =>
            {
                var running = Assert.IsType<RectBlock>(runningBlock);
                var control = Assert.IsType<ApColorPickerWheelImpl>(instance);
                ActionPadBlockBench.SetProperty(block, RectBlockType.VisibleInput.Identifier, false);

                Assert.True(BlockTestBench.WaitFor(() => !control.GetPropertyValue(ApRect.PropertyVisible)), "the picker was not hidden");

                var red = (RuntimeDataPort<long>)running.FindPort(RectBlockType.CurrentRedPort.Identifier);
                Assert.True(BlockTestBench.WaitFor(() =>
                {
                    // the block takes no colour from its picker in its first 200 ms: the picker changes until one comes through
                    control.SetPropertyValue(ApBasicColorPicker.PropertyColor, new ProPhotoColor(0f, 0f, 0f, 1f));
                    control.SetPropertyValue(ApBasicColorPicker.PropertyColor, new ProPhotoColor(1f, 0f, 0f, 1f));
                    return red.CurrentValue == 255;
                }), "the red output did not follow the picker's colour");
            });
        }
    }
}
