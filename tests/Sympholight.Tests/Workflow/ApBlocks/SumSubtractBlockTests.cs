using System;
using System.Linq;
using SympholightCore.Workflow.Blocks.SumSubtractElements;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Xunit;

namespace Sympholight.Tests.Workflow.ApBlocks
{
    /// <summary>
    /// The sum/subtract block as the program's factory makes it, mirrored by the program's adapter
    /// from the designer into the runtime: a test source block sets a number and the result
    /// follows the block's operations.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class SumSubtractBlockTests : IDisposable
    {
        private readonly BlockTestBench bench = new BlockTestBench(SumSubtractElementsFactory.Instance);

        public void Dispose()
        {
            bench.Dispose();
        }

        [Fact]
        public void SumSubtractAppliesEachElementWithItsOperation()
        {
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(SumSubtractElements.Descriptor);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(SumSubtractElements.Element1.PortDescriptor)));
            var second = block.InterchangeableInputs.Single(x => x.Identifier == SumSubtractElements.Element2.Identifier);
            second.CurrentContentType = InterchangeableInputType.Property;
            ((IDesignTimeBlockProperty)second.CurrentContent).Value = 2.5;

            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var result = (RuntimeDataPort<double>)bench.Running<RuntimeBlock>(block).FindPort(SumSubtractElements.ResultPort.Identifier);

            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(3.0); return result.CurrentValue == 5.5; }), "3 + 2.5 did not give 5.5");
            block.SetPropertyValue(SumSubtractElements.OperationsProperty, "+-");
            Assert.True(BlockTestBench.WaitFor(() => { source.Emit(4.0); return result.CurrentValue == 1.5; }), "4 - 2.5 did not give 1.5");
        }
    }
}
