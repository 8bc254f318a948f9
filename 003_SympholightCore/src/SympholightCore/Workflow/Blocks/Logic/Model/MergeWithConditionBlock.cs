using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Logic.Model
{
    /// <summary>
    /// Describes the merge-with-condition block: the source value is compared against a compare
    /// value, given by a port or, when switched, a property, with the chosen operator; the result
    /// port carries the outcome. Its runtime is MergeWithConditionRuntimeBlock.
    /// </summary>
    internal static class MergeWithConditionBlock
    {
        public static readonly IBlockType Type;
        public static readonly DoublePortDescriptor DataPortSource;
        public static readonly BoolPortDescriptor DataPortResult;
        public static readonly EnumBlockPropertyDescriptor<CompareOperator> OptionCompareOperator;
        public static readonly InterchangeableInputDescriptor OptionCompareValue;

        static MergeWithConditionBlock()
        {
            DataPortSource = new DoublePortDescriptor("Source", "Source", PortDirection.In, AllowedPortModes.Passive);
            DataPortResult = new BoolPortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Active);
            // The operator defaults to Equals, the compare value to a property of 0.
            OptionCompareOperator = new EnumBlockPropertyDescriptor<CompareOperator>("CompareOperator", "Operator", CompareOperator.Equals, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Operator");
            OptionCompareValue = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("CompareValue", "Compare value", PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor("CompareValue", "Compare value", 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Compare value"),
                InterchangeableInputType.Property);

            Type = new BlockType("MergeWithCondition", "MergeWithCondition", true,
                new IPortDescriptor[] { DataPortSource, DataPortResult },
                new BlockPropertyDescriptor[] { OptionCompareOperator },
                new[] { OptionCompareValue });
        }
    }
}
