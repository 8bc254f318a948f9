using SympholightCore.Workflow.Blocks.Data.Source;
using SympholightCore.Workflow.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The duplicator as the program's runtime factory makes it, on the shared bench: a value at its
    /// input goes out to every block connected to it.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class DuplicatorBlockTests
    {
        [Fact]
        public void PassesEachIncomingValueOn()
        {
            using var bench = new BlockTestBench(DuplicatorRuntimeBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(DuplicatorDescriptor.Descriptor);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.TextOut).Connect(block.GetPort(DuplicatorDescriptor.Input)));
            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var output = (RuntimeDataPort)bench.Runtime.FindBlock(block.Id).FindPort(DuplicatorDescriptor.InputPort.Identifier);

            source.Emit("on");
            Assert.True(BlockTestBench.WaitFor(() => Equals(output.GetCurrentValue(), "on")), "the value did not pass the duplicator");
            source.Emit("off");
            Assert.True(BlockTestBench.WaitFor(() => Equals(output.GetCurrentValue(), "off")), "the next value did not pass the duplicator");
        }
    }
}
