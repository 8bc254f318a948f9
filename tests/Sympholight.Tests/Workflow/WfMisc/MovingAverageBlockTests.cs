using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The moving average (average calculator) as the program's runtime factory makes it, on the
    /// shared bench: in input-count mode it gives its initial value until the window is full, then
    /// the mean of the last values.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class MovingAverageBlockTests
    {
        [Fact]
        public void AveragesTheLastInputsOnceTheWindowIsFull()
        {
            using var bench = new BlockTestBench(MovingAverageRuntimeBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(AverageCalculatorBlock.Type);
            block.SetPropertyValue(AverageCalculatorBlock.CalculationMode, AverageCalculationMode.InputCount);
            block.SetPropertyValue(AverageCalculatorBlock.SampleCount, 3L);
            block.SetPropertyValue(AverageCalculatorBlock.InitialValue, 5.0);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(AverageCalculatorBlock.Input)));
            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var output = (RuntimeDataPort<double>)bench.Runtime.FindBlock(block.Id).FindPort(AverageCalculatorBlock.Output.Identifier);

            source.Emit(1.0);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue == 5.0), "the initial value did not stand while the window filled");
            source.Emit(2.0);
            source.Emit(3.0);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue == 2.0), "the mean of 1, 2, 3 did not come out");
            source.Emit(7.0);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue == 4.0), "the oldest value did not leave the window");
        }
    }
}
