using A;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksA
{
    /// <summary>
    /// The value-changed block as CoreLifetimeManager registers it (designer block from
    /// <see cref="DataDesignTimeBlockFactory"/>, run by <see cref="ValueChangedBlockFactory"/>'s
    /// block): an input value that differs from the one before fires Changed.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ValueChangedBlockTests
    {
        [Fact]
        public void ANewInputValueFiresChanged()
        {
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(DataDesignTimeBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(ValueChangedBlockFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(ValueChangedBlockDescriptors.Definition);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(ValueChangedBlockDescriptors.ValuePort)));
            Assert.NotNull(block.GetPort(ValueChangedBlockDescriptors.ChangedPort).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));
            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);

            source.Emit(1.0);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 1), "the first value did not count as a change");
            int before = sink.Events;
            source.Emit(2.5);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events > before), "a new value did not fire Changed");
        }
    }
}
