/*
 * Describes the generate-events block type: one bool output that allows both port modes, an
 * input-count property defaulting to 2 and an output-prefix flag defaulting to false. It declares
 * no interchangeable inputs, because GenerateEventsDesignTimeBlock creates them from the count.
 */
using A;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal static class GenerateEventsBlockType
    {
        public static readonly IBlockType Type;
        public static readonly BoolPortDescriptor OutputPort = new BoolPortDescriptor(EHC.H(25067), EHC.H(25067), PortDirection.Out, AllowedPortModes.Both);
        /// <summary>
        /// Uses the same text keys and default as the pin-container block's input count.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor InputCountProperty = new Int64BlockPropertyDescriptor(EHC.H(104185), EHC.H(104238), 2, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(104281));
        public static readonly BoolBlockPropertyDescriptor OutputPrefixProperty = new BoolBlockPropertyDescriptor(EHC.H(104334), EHC.H(104375), false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, EHC.H(106672));

        static GenerateEventsBlockType()
        {
            Type = new BlockType(EHC.H(106804), EHC.H(106825), true, new IPortDescriptor[] { OutputPort }, new BlockPropertyDescriptor[] { InputCountProperty, OutputPrefixProperty }, null);
        }
    }
}
