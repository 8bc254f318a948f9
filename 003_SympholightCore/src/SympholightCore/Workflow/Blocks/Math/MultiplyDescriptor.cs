using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math
{
    /// <summary>
    /// Describes the multiply block: starting from 1, each operand (a port or, when switched, a
    /// property) is applied in turn with its operator character of Operators ('*' multiplies, any
    /// other divides); the result port carries the outcome. Its runtime is MultiplyRuntimeBlock.
    /// </summary>
    internal static class MultiplyDescriptor
    {
        public static readonly IBlockType Descriptor;
        public static readonly DoublePortDescriptor Result;
        public static readonly StringBlockPropertyDescriptor Operators;
        public static readonly BoolBlockPropertyDescriptor ShowOperators;
        public static readonly InterchangeableInputDescriptor Operand1;
        public static readonly InterchangeableInputDescriptor Operand2;

        static MultiplyDescriptor()
        {
            Result = new DoublePortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Active);
            Operators = new StringBlockPropertyDescriptor("Operators", "Operators", "**", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Operators");
            ShowOperators = new BoolBlockPropertyDescriptor("ShowOperators", "Show operators", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Show operators");
            Operand1 = CreateOperand(1);
            Operand2 = CreateOperand(2);

            Descriptor = new BlockType("Multiply", "Multiply", true,
                new IPortDescriptor[] { Result },
                new BlockPropertyDescriptor[] { Operators, ShowOperators },
                new[] { Operand1, Operand2 });
        }

        private static InterchangeableInputDescriptor CreateOperand(int number)
        {
            string identifier = Names.PortOperand + number;
            return new InterchangeableInputDescriptor(
                new DoublePortDescriptor(identifier, identifier, PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor(identifier, identifier, 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, identifier),
                InterchangeableInputType.Port);
        }
    }
}
