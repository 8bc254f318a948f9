using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The twilight trigger as the program's runtime factory makes it, on the shared bench: a change
    /// of its day-time input fires the day or the night event.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class TwilightTriggerBlockTests
    {
        [Fact]
        public void ChangesOfTheDayTimeInputFireDayAndNight()
        {
            using var bench = new BlockTestBench(TwilightTriggerBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(TwilightTriggerBlock.Type);
            var dayDesign = bench.Place(BlockTestBench.SinkType);
            var nightDesign = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.SwitchOut).Connect(block.GetPort(TwilightTriggerBlock.DayTimeState)));
            Assert.NotNull(block.GetPort(TwilightTriggerBlock.DayTime).Connect(dayDesign.GetPort(BlockTestBench.EventIn)));
            Assert.NotNull(block.GetPort(TwilightTriggerBlock.NightTime).Connect(nightDesign.GetPort(BlockTestBench.EventIn)));
            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var day = bench.Running<BlockTestBench.SinkBlock>(dayDesign);
            var night = bench.Running<BlockTestBench.SinkBlock>(nightDesign);
            var trigger = bench.Running<RuntimeBlock>(block);

            // Each value is sent once the block has run on the one before, which it keeps as its baseline.
            var ran = trigger.LastExecutionTime;
            source.Emit(false);
            Assert.True(BlockTestBench.WaitFor(() => trigger.LastExecutionTime != ran), "the block did not run on night");
            ran = trigger.LastExecutionTime;
            source.Emit(true);
            Assert.True(BlockTestBench.WaitFor(() => trigger.LastExecutionTime != ran && day.Events == 1), "dawn did not fire the day event");
            source.Emit(false);
            Assert.True(BlockTestBench.WaitFor(() => night.Events == 1), "dusk did not fire the night event");
            Assert.Equal(1, day.Events);
        }
    }
}
