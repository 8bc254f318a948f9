using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Concatenation
{
    /// <summary>
    /// Describes the concatenation block: its result is its result format with each token
    /// (<c>&lt;token N/&gt;</c>) replaced by the value of the input port of token N. With value
    /// prepending the values are only collected and the result is given when the trigger port
    /// fires; without it every change of an input gives the result. Its runtime is
    /// ConcatenateRuntimeBlock (ConcatenateRuntimeBlock.cs). The type, port and property ids are this tree's own.
    /// </summary>
    internal static class Concatenate
    {
        public static readonly IBlockType Descriptor;
        public static readonly StringPortDescriptor ResultPort;
        public static readonly StringBlockPropertyDescriptor ResultFormatProperty;
        public static readonly BoolBlockPropertyDescriptor ValuePrependingProperty;
        public static readonly StringPortDescriptor Token1;
        public static readonly StringPortDescriptor Token2;

        static Concatenate()
        {
            ResultPort = new StringPortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Active);
            ResultFormatProperty = new StringBlockPropertyDescriptor("ResultFormat", "Result format", "<token 1/><token 2/>", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Result format");
            ValuePrependingProperty = new BoolBlockPropertyDescriptor("ValuePrepending", "Value prepending", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Value prepending");
            Token1 = new StringPortDescriptor(TranslateTokenString(1), TranslateTokenString(1), PortDirection.In, AllowedPortModes.Passive);
            Token2 = new StringPortDescriptor(TranslateTokenString(2), TranslateTokenString(2), PortDirection.In, AllowedPortModes.Passive);

            Descriptor = new BlockType("Concatenate", "Concatenate", true,
                new IPortDescriptor[] { ResultPort, DynamicArgumentBlock.TriggerPort, Token1, Token2 },
                new BlockPropertyDescriptor[] { ResultFormatProperty, ValuePrependingProperty });
        }

        /// <summary>
        /// The identifier of the input port that carries the value of token <paramref name="tokenId"/>.
        /// </summary>
        public static string TranslateTokenString(int tokenId)
        {
            return DynamicArgumentBlock.PortNamePrefix + tokenId;
        }
    }
}
