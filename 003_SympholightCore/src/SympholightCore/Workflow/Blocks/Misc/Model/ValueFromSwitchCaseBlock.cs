using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Describes the value-from-switch block: the boolean switch port picks the TrueInput or the
    /// FalseInput value (each a port or, when switched, a property) for the output. Its runtime is
    /// ValueFromSwitchBlock.
    /// </summary>
    internal static class ValueFromSwitchCaseBlock
    {
        public static readonly IBlockType Type;
        public static readonly BoolPortDescriptor InputPort1;
        public static readonly ObjectPortDescriptor OutputPort;
        public static readonly InterchangeableInputDescriptor TrueInput;
        public static readonly InterchangeableInputDescriptor FalseInput;

        static ValueFromSwitchCaseBlock()
        {
            InputPort1 = new BoolPortDescriptor("Switch", "Switch", PortDirection.In, AllowedPortModes.Passive);
            OutputPort = new ObjectPortDescriptor("Output", "Output", PortDirection.Out, AllowedPortModes.Active);
            TrueInput = CreateInput("TrueInput", "True input");
            FalseInput = CreateInput("FalseInput", "False input");

            Type = new BlockType("ValueFromSwitchCase", "Value from switch", true,
                new IPortDescriptor[] { InputPort1, OutputPort },
                new BlockPropertyDescriptor[0],
                new[] { TrueInput, FalseInput });
        }

        /// <summary>
        /// The identifier of the input named <paramref name="inputName"/> ("TrueInput" or
        /// "FalseInput"); its port and its property carry the same identifier.
        /// </summary>
        public static string GetInputIdentifier(string inputName)
        {
            return inputName == TrueInput.Identifier ? TrueInput.Identifier : FalseInput.Identifier;
        }

        private static InterchangeableInputDescriptor CreateInput(string identifier, string displayName)
        {
            return new InterchangeableInputDescriptor(
                new ObjectPortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Passive),
                new DoubleBlockPropertyDescriptor(identifier, displayName, 0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, displayName),
                InterchangeableInputType.Property);
        }
    }
}
