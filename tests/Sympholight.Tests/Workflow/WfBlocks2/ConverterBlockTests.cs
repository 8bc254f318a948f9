using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Xunit;

namespace Sympholight.Tests.Workflow.WfBlocks2
{
    /// <summary>
    /// The type converter block in the designer, made by its factory: choosing the input type
    /// swaps the input port and narrows the output types to those the input converts to.
    /// </summary>
    [Collection("Workflow engine")]
    public class ConverterBlockTests
    {
        [Fact]
        public void ChoosingAnInt64InputSwapsThePortAndDropsTheOutputsItCannotReach()
        {
            var design = new DesignTimeWorkflowModel();
            design.RegisterBlockFactory(A.ConverterBlockFactory.Instance);
            var tab = design.CreateTab("Main").TabIdentifier;
            var block = (DesignTimeBlock)design.CreateDesignTimeBlock(ConverterBlock.Type, 0, 0, tab, null, Guid.Empty, WorkflowScheduleModes.Unspecified, Guid.Empty);
            Assert.NotNull(block.GetPort(ConverterBlock.StringPortIn));

            block.SetPropertyValue(ConverterBlock.OutputPortTypes, "DoubleType");
            block.SetPropertyValue(ConverterBlock.InputPortTypes, "Int64Type");

            Assert.NotNull(block.GetPort(ConverterBlock.Int64PortIn));
            Assert.Null(block.GetPort(ConverterBlock.StringPortIn));
            var output = (IDesignTimeBlockProperty<string>)block.GetProperty(ConverterBlock.OutputPortTypes);
            Assert.Equal(new[] { "Int64Type", "BoolType", "StringType", "DateTimeType" }, output.AvailableValues);
            // Int64 does not convert to Double, so the chosen output is cleared.
            Assert.Null(output.Value);
        }
    }
}
