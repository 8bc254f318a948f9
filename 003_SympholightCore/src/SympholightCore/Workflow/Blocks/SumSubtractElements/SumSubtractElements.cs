using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.SumSubtractElements
{
    /// <summary>
    /// Describes the sum/subtract block: starting from 0, each element (a port or, when switched,
    /// a property, identified by <see cref="DynamicArgumentBlock.PortNamePrefix"/> and its 1-based
    /// number) is added or subtracted by its character of Operations ('+' adds, any other
    /// subtracts); the result port carries the outcome. Its runtime is
    /// SumSubtractElementsRuntimeBlock (SumSubtractElementsRuntimeBlock.cs). The type and port ids are this tree's own.
    /// </summary>
    internal static class SumSubtractElements
    {
        public static readonly IBlockType Descriptor;
        public static readonly DoublePortDescriptor ResultPort;
        public static readonly StringBlockPropertyDescriptor OperationsProperty;
        public static readonly InterchangeableInputDescriptor Element1;
        public static readonly InterchangeableInputDescriptor Element2;

        static SumSubtractElements()
        {
            ResultPort = new DoublePortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Active);
            OperationsProperty = new StringBlockPropertyDescriptor("Operations", "Operations", "++", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Operations");
            Element1 = CreateElement(1);
            Element2 = CreateElement(2);

            Descriptor = new BlockType("SumSubtractElements", "Sum/Subtract", true,
                new IPortDescriptor[] { ResultPort },
                new BlockPropertyDescriptor[] { OperationsProperty, DynamicArgumentBlock.ParameterCount },
                new[] { Element1, Element2 });
        }

        private static InterchangeableInputDescriptor CreateElement(int number)
        {
            string identifier = DynamicArgumentBlock.PortNamePrefix + number;
            return new InterchangeableInputDescriptor(
                new DoublePortDescriptor(identifier, identifier, PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor(identifier, identifier, 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, identifier),
                InterchangeableInputType.Port);
        }
    }
}
