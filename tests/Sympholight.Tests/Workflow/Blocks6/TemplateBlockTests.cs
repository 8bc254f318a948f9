using A;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Xunit;

namespace Sympholight.Tests.Workflow.Blocks6
{
    /// <summary>
    /// A template block as the program's runtime factories make it, with its inner input and output
    /// blocks as the program's designer and runtime factories make them, on the shared bench: the template's ports are named "innerBlockId:portId", as the
    /// template designer names them, and a value put into the template runs through its inner
    /// workflow and comes out of the template.
    /// </summary>
    [Collection(WorkflowEngineCollection.Name)]
    public class TemplateBlockTests
    {
        [Fact]
        public void ValueRunsThroughTheInnerWorkflowAndOutOfTheTemplate()
        {
            using var bench = new BlockTestBench(TemplateRuntimeBlockFactory.Instance);
            bench.Design.RegisterBlockFactory(SetEventBlockFactory.Default);
            bench.Design.RegisterBlockFactory(GetDataBlockFactory.Default);
            bench.Runtime.RegisterBlockFactory(TemplateInputRuntimeBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(TemplateOutputRuntimeBlockFactory.Instance);
            var source = bench.Place(BlockTestBench.SourceType);
            var input = bench.Place(TemplateInput.Type);
            var output = bench.Place(TemplateOutput.Type);
            Assert.NotNull(input.GetPort(TemplateInput.Data).Connect(output.GetPort(TemplateOutput.Data)));
            var template = bench.Running<TemplateRuntimeBlock>(bench.Place(TemplateBlock.Type));

            var outerIn = new DynamicPortDescriptor(input.Id + ":Data", "Level", PortDirection.In, AllowedPortModes.Both, null, SympholightCore.Workflow.Model.Descriptors.DoubleBlockProperty.Type);
            var outerOut = new DynamicPortDescriptor(output.Id + ":Data", "Level out", PortDirection.Out, AllowedPortModes.Active, null, Int64BlockDataType.Instance);
            template.AddPortInternal(outerIn.DataType, outerIn, outerIn.Attributes);
            template.AddPortInternal(outerOut.DataType, outerOut, outerOut.Attributes);
            var running = bench.Running<BlockTestBench.SourceBlock>(source);
            Assert.True(running.Connect(BlockTestBench.ValueOut.Identifier, template, outerIn.Identifier));

            running.Emit(42.0);

            var result = (RuntimeDataPort<long>)template.FindPort(outerOut.Identifier);
            Assert.True(BlockTestBench.WaitFor(() => result.CurrentValue == 42), "the value did not come out of the template");
        }

        [Fact]
        public void InnerBlocksSwitchedToEventsCarryAnEventThrough()
        {
            using var bench = new BlockTestBench();
            bench.Design.RegisterBlockFactory(SetEventBlockFactory.Default);
            bench.Design.RegisterBlockFactory(GetDataBlockFactory.Default);
            bench.Runtime.RegisterBlockFactory(TemplateInputRuntimeBlockFactory.Instance);
            bench.Runtime.RegisterBlockFactory(TemplateOutputRuntimeBlockFactory.Instance);
            var input = bench.Place(TemplateInput.Type);
            var output = bench.Place(TemplateOutput.Type);
            input.SetPropertyValue(SetEventBlock.PropertyPortType, PortType.Event);
            output.SetPropertyValue(GetEventBlock.PropertyPortType, PortType.Event);
            Assert.Null(input.GetPort(TemplateInput.Data));
            Assert.NotNull(input.GetPort(TemplateInput.Event).Connect(output.GetPort(TemplateOutput.Event)));
            var events = 0;
            bench.Running<TemplateOutputRuntimeBlock>(output).SetCallback(() => events++);

            Assert.True(bench.Running<TemplateInputRuntimeBlock>(input).Trigger());
            Assert.True(BlockTestBench.WaitFor(() => events == 1), "the event did not reach the output block");
        }
    }
}
