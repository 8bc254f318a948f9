using A;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.BlocksA
{
    /// <summary>
    /// The toggle block as CoreLifetimeManager registers it: the designer's block from
    /// <see cref="ToggleBlockFactory"/>, run by <see cref="RuntimeFlipFlopBlockFactory"/>'s block.
    /// Each input event flips the state and fires the matching output; setting the state property
    /// writes the state and fires its output.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class ToggleBlockTests
    {
        [Fact]
        public void InputEventFlipsTheStateAndFiresOnThenOff()
        {
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(ToggleBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(RuntimeFlipFlopBlockFactory.Instance);
            var toggle = bench.Place(ToggleBlockDefinition.Type);
            var onSink = bench.Place(BlockTestBench.SinkType);
            var offSink = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(toggle.GetPort(ToggleBlockDefinition.FirstOutputEventPort).Connect(onSink.GetPort(BlockTestBench.EventIn)));
            Assert.NotNull(toggle.GetPort(ToggleBlockDefinition.SecondOutputEventPort).Connect(offSink.GetPort(BlockTestBench.EventIn)));
            var running = bench.Runtime.FindBlock(toggle.Id);
            var state = (RuntimeDataPort<bool>)running.FindPort(ToggleBlockDefinition.aff.Identifier);
            var input = (RuntimeEventInPort)running.FindPort(ToggleBlockDefinition.InputEventPort.Identifier);

            input.ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => bench.Running<BlockTestBench.SinkBlock>(onSink).Events == 1 && state.CurrentValue), "the first event did not switch on");
            input.ReceiveEvent(null);
            Assert.True(BlockTestBench.WaitFor(() => bench.Running<BlockTestBench.SinkBlock>(offSink).Events == 1 && !state.CurrentValue), "the second event did not switch off");
            Assert.Equal(1, bench.Running<BlockTestBench.SinkBlock>(onSink).Events);
        }

        [Fact]
        public void SettingTheStatePropertyInTheDesignerSetsTheStateAndFiresItsOutput()
        {
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(ToggleBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(RuntimeFlipFlopBlockFactory.Instance);
            var toggle = bench.Place(ToggleBlockDefinition.Type);
            var onSink = bench.Place(BlockTestBench.SinkType);
            Assert.NotNull(toggle.GetPort(ToggleBlockDefinition.FirstOutputEventPort).Connect(onSink.GetPort(BlockTestBench.EventIn)));
            var state = (RuntimeDataPort<bool>)bench.Runtime.FindBlock(toggle.Id).FindPort(ToggleBlockDefinition.aff.Identifier);

            toggle.SetPropertyValue(ToggleBlockDefinition.BoolProperty, true);
            Assert.True(BlockTestBench.WaitFor(() => bench.Running<BlockTestBench.SinkBlock>(onSink).Events == 1 && state.CurrentValue), "the state property did not switch on");
        }
    }
}
