using System.Linq;
using SympholightCore.Control;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Xunit;

namespace Sympholight.Tests.Workflow.WfMisc
{
    /// <summary>
    /// The PID controller as the program's runtime factory makes it, on the shared bench: on the
    /// workflow timer it steers its output by the gap between set point and actual value, within
    /// its output limits, and holds it while the gap is inside the dead band.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class PidBlockTests
    {
        [Fact]
        public void OutputFollowsTheGapToTheSetPointWithinItsLimits()
        {
            using var bench = new BlockTestBench(PIDMusterFactory.Instance);
            var sourceDesign = bench.Place(BlockTestBench.SourceType);
            var block = bench.Place(PidDescriptors.Block);
            ((IDesignTimeBlockProperty)block.InterchangeableInputs.Single(x => x.Identifier == PidDescriptors.SetPoint.Identifier).CurrentContent).Value = 10.0;
            block.SetPropertyValue(PidDescriptors.GainProportional, 2.0);
            Assert.NotNull(sourceDesign.GetPort(BlockTestBench.ValueOut).Connect(block.GetPort(PidDescriptors.ActualValue)));
            var source = bench.Running<BlockTestBench.SourceBlock>(sourceDesign);
            var output = (RuntimeDataPort<double>)bench.Runtime.FindBlock(block.Id).FindPort(PidDescriptors.Output.Identifier);

            source.Emit(4.0);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue == 12.0), "2 x (10 - 4) did not come out, got " + output.CurrentValue);
            source.Emit(9.5);
            System.Threading.Thread.Sleep(300);
            Assert.Equal(12.0, output.CurrentValue);
            source.Emit(20.0);
            Assert.True(BlockTestBench.WaitFor(() => output.CurrentValue == 0.0), "the output went below its minimum, got " + output.CurrentValue);
        }
    }
}
