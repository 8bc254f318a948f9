/*
 * Defines the float choice block type and the naming scheme for its numbered value ports.
 * GetValueString and GetDisplayName turn an index into an identifier and a label, and GetIndex
 * turns an identifier back into the index.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal static partial class ConstantSourceFloatChoiceBlock
    {
        public static readonly IBlockType TYPE;
        public static readonly StringBlockPropertyDescriptor ValuesChoices;

        static ConstantSourceFloatChoiceBlock()
        {
            // Unlike the float source block, this output is a string port with the identifier
            // "Value".
            ValueOutput = new StringPortDescriptor("Value", "Value", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
            ValuesChoices = new StringBlockPropertyDescriptor("values", "Values", "The selectable values", WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty, null, Array.Empty<IBlockDataType>());

            TYPE = new PersistentBlockType(
                typeId: "6b91af14-afec-498a-81a7-02d51eec1ab0",
                blockName: "Float Source Choice",
                requiresScope: true,
                ports: new List<IPortDescriptor>() { ValueOutput }.AsReadOnly(),
                properties: new List<BlockPropertyDescriptor>() { ValuesChoices.AddAttributes(new BlockPropertyMultiLineAttribute()) }.AsReadOnly()
            );
        }

        public static string GetValueString(int index)
        {
            return string.Format("value{0}", index);
        }

        public static string GetDisplayName(int index)
        {
            return string.Format("Value {0}", index);
        }

        /// <summary>
        /// Drops the first five characters, the length of "value", and parses the rest, so
        /// "value12" gives 12 and reverses GetValueString. A shorter identifier throws
        /// ArgumentOutOfRangeException, and a non-numeric tail throws FormatException.
        /// </summary>
        public static int GetIndex(string identifier)
        {
            string numString = identifier.Substring(5);
            return int.Parse(numString);
        }
    }
}
