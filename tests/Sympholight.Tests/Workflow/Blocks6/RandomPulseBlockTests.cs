using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks6
{
    /// <summary>
    /// The random pulse generator as the program's runtime factory makes it, on the shared bench:
    /// its events come at random times around the period set in the designer.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class RandomPulseBlockTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FiresRepeatedlyAtItsMeanPeriod(bool beta)
        {
            using var bench = new BlockTestBench(GlintRandomPulseGenRuntimeBlockFactory.Instance);
            var block = bench.Place(GlintRandomPulseGenBlockType.Type);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            block.SetPropertyValue(GlintRandomPulseGenBlockType.PulsePeriodDescriptor, 0.1);
            block.SetPropertyValue(GlintRandomPulseGenBlockType.UseBetaDistributionDescriptor, beta);
            Assert.NotNull(block.GetPort(GlintRandomPulseGenBlockType.EventPortDescriptor).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));

            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events >= 5), "the random pulse generator did not fire five times");
        }
    }
}
