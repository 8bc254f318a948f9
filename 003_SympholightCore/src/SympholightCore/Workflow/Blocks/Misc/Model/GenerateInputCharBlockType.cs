/*
 * Declares the "GenerateInputChar" block type: the static constructor builds one Boolean OUT port
 * and two properties, an input count and a prefix flag, and wraps them in the shared Type. The
 * input ports are not part of the type. GenerateInputCharDesignTimeBlock reads NumberOfInputs and
 * adds that many interchangeable inputs to each block.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Contracts.Extensions;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    static partial class GenerateInputCharBlockType
    {
        #region Properties

        public static readonly Int64BlockPropertyDescriptor NumberOfInputsDescriptor;
        public static readonly BoolBlockPropertyDescriptor PrefixDescriptor;

        #endregion

        #region Block Type

        public static readonly IBlockType Type;

        #endregion

        static GenerateInputCharBlockType()
        {
            OutStateDescriptor = new BoolPortDescriptor("OUT", "OUT", PortDirection.Out, AllowedPortModes.Both);

            // The default of 2 matches the minimum that GenerateInputCharDesignTimeBlock sets back
            // when a smaller count is entered.
            NumberOfInputsDescriptor = new Int64BlockPropertyDescriptor("NumberOfInputs", "Input count", 2, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Specifies the number of inputs that can be toggled.");

            PrefixDescriptor = new BoolBlockPropertyDescriptor("ShowWithPrefix", "Prefix with C", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Indicates whether the output should be prefixed with the letter C.");

            IPortDescriptor[] ports = new IPortDescriptor[] { OutStateDescriptor };
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[] {NumberOfInputsDescriptor, PrefixDescriptor };

            Type = new BlockType("GenerateInputChar", "Generate Input Char", true, ports, properties, null);
        }
    }
}
