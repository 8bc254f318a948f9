using System.Linq;
using A;
using SympholightCore.Workflow.Blocks.Junction;
using SympholightCore.Workflow.Blocks.Misc.Runtime;
using SympholightCore.Workflow.Blocks.Utility.Model;
using SympholightCore.Workflow.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.WfModel
{
    /// <summary>
    /// The junction block as the program's design factory (JunctionDesignTimeBlock) and runtime factory make it, on the
    /// shared bench: in event mode an event on its input fires every one of its outputs.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class JunctionBlockTests
    {
        [Fact]
        public void AnEventInFiresEveryOutput()
        {
            using var bench = new BlockTestBench(PulseGeneratorBlockFactory.Instance);
            bench.Design.RegisterBlockFactory(JunctionDesignTimeBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(JunctionRuntimeBlockFactory.Instance);
            var pulse = bench.Place(PulseGeneratorBlock.Type);
            var junction = bench.Place(JunctionBlockDescriptors.Type);
            junction.SetPropertyValue(JunctionBlockDescriptors.InOutModePropertyDescriptor, PortClass.EventPort);
            junction.SetPropertyValue(JunctionBlockDescriptors.OutCountPropertyDescriptor, 3L);
            var outputs = junction.Ports.Where(p => p.Direction == PortDirection.Out).ToList();
            Assert.Equal(3, outputs.Count);
            var sinks = outputs.Select(o =>
            {
                var sink = bench.Place(BlockTestBench.SinkType);
                Assert.NotNull(o.Connect(sink.GetPort(BlockTestBench.EventIn)));
                return sink;
            }).ToList();
            pulse.SetPropertyValue(PulseGeneratorBlock.DutyCycleInputDescriptor, 1.0);
            Assert.NotNull(pulse.GetPort(PulseGeneratorBlock.PulseOutput).Connect(junction.FindPortByIdentifier(OPS.K(65305))));

            Assert.True(BlockTestBench.WaitFor(() => sinks.All(s => bench.Running<BlockTestBench.SinkBlock>(s).Events >= 1)), "not every output of the junction fired");
        }
    }
}
