using System;
using SympholightCore.Workflow.Blocks.Device.Triggers;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks5
{
    /// <summary>
    /// The periodic trigger as the designer places it (the program's designer factory), run by the
    /// pulse generator runtime: with "trigger on start" it fires at once, not only after its interval.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class PeriodicTriggerTests : IDisposable
    {
        private readonly BlockTestBench bench = new BlockTestBench();

        public void Dispose() => bench.Dispose();

        [Fact]
        public void PlacedPeriodicTriggerFiresOnStart()
        {
            bench.Design.RegisterBlockFactory(ShowStateTriggerBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(PulseGeneratorBlockFactory.Instance);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            var block = bench.Place(ShowStateTriggerBlocks.ShowState);
            Assert.IsType<ShowStateTriggerBlock>(block);
            block.SetPropertyValue(ShowStateTriggerBlocks.IntervalDescriptor, 10.0);
            block.SetPropertyValue(ShowStateTriggerBlocks.TriggerOnStartDescriptor, true);
            Assert.NotNull(block.GetPort(ShowStateTriggerBlocks.OutputEventDescriptor).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 1), "the trigger did not fire on start");
            Assert.Equal(1, sink.Events);
        }
    }
}
