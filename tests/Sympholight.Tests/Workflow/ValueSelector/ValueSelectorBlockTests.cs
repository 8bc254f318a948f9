using A;
using SympholightCore.Workflow.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.ValueSelector
{
    /// <summary>
    /// The value selector placed through the program's designer factory and run by its runtime
    /// factory, with its default yes/no type: an event at the True input sends true out. (Text and
    /// number values are found by an index read from keys joined by a hidden string, so they stop.)
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ValueSelectorBlockTests
    {
        [Fact]
        public void AnEventAtTheTrueInputSendsTrueOut()
        {
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(ValueSelectorDesignTimeBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(GlobalPropertyBlockFactory.Instance);
            var block = bench.Place(IndexedPropertyBlockDescriptors.Definition);
            var trueInput = block.FindPortByIdentifier(IndexedPropertyBlockDescriptors.GetSecondaryKey(0));
            Assert.Equal(bool.TrueString, trueInput.DisplayName);
            var running = bench.Runtime.FindBlock(block.Id);
            var output = (RuntimeDataPort<bool>)running.FindPort(OPS.K(66067));

            Assert.False(output.CurrentValue);
            ((RuntimeEventInPort)running.FindPort(trueInput.Identifier)).ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue), "true did not go out");
        }
    }
}
