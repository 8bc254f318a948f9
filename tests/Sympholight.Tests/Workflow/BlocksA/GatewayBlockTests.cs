using A;
using SympholightCore.Workflow.Engine;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksA
{
    /// <summary>
    /// The gateway block as CoreLifetimeManager registers it (runtime factory only, so the bench
    /// gives it a plain designer block): an input event passes to the output while the block is
    /// enabled, and is held back while it is disabled.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class GatewayBlockTests
    {
        [Fact]
        public void AnInputEventPassesOnlyWhileTheBlockIsEnabled()
        {
            using var bench = new BlockTestBench(GatewayBlockFactory.Instance);
            var gate = bench.Place(DynamicEventBlockDescriptors.Definition);
            var sinkDesign = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(gate.GetPort(DynamicEventBlockDescriptors.EventOut).Connect(sinkDesign.GetPort(BlockTestBench.EventIn)));
            var running = bench.Runtime.FindBlock(gate.Id);
            var input = (RuntimeEventInPort)running.FindPort(DynamicEventBlockDescriptors.EventIn.Identifier);
            var sink = bench.Running<BlockTestBench.SinkBlock>(sinkDesign);

            input.ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => sink.Events == 1), "the event did not pass the enabled gateway");
            running.Enabled = false;
            input.ReceiveEvent(null);
            System.Threading.Thread.Sleep(300);
            Assert.Equal(1, sink.Events);
        }
    }
}
