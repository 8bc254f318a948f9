using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Data.Logic
{
    /// <summary>
    /// Describes the NOT block: its bool operands (each a port or, when switched, a property) are
    /// ORed, and the result is inverted when Negate is set. Its runtime is NotRuntimeBlock.
    /// </summary>
    internal static class NotDescriptor
    {
        public static readonly IBlockType Descriptor;
        public static readonly BoolPortDescriptor Result;
        public static readonly BoolBlockPropertyDescriptor Negate;
        public static readonly BoolBlockPropertyDescriptor ShowNegate;
        public static readonly InterchangeableInputDescriptor Operand1;
        public static readonly InterchangeableInputDescriptor Operand2;

        static NotDescriptor()
        {
            Result = new BoolPortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Active);
            Negate = new BoolBlockPropertyDescriptor("Negate", "Negate", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Negate");
            ShowNegate = new BoolBlockPropertyDescriptor("ShowNegate", "Show negate", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Show negate");
            Operand1 = CreateOperand("Operand1", "Operand 1");
            Operand2 = CreateOperand("Operand2", "Operand 2");

            Descriptor = new BlockType("Not", "Not", true,
                new IPortDescriptor[] { Result },
                new BlockPropertyDescriptor[] { Negate, ShowNegate },
                new[] { Operand1, Operand2 });
        }

        private static InterchangeableInputDescriptor CreateOperand(string identifier, string displayName)
        {
            return new InterchangeableInputDescriptor(
                new BoolPortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Passive),
                new BoolBlockPropertyDescriptor(identifier, displayName, false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, displayName),
                InterchangeableInputType.Port);
        }
    }
}
