/*
 * Builds the float source block type once per process. The static constructor creates a double
 * output port and a string "value" property, then wraps both in a persistent block type that has
 * the id "constant-source-float" and requires a scope.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;
    using System.Collections.Generic;

    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;

    internal static partial class ConstantSourceFloatBlock
    {
        public static readonly IBlockType TYPE;
        public static readonly StringBlockPropertyDescriptor ValueProperty;
        public static string ValueText;

        /// <summary>
        /// Runs once before the class is first used. The port and the property must exist before
        /// TYPE is built, because its read-only port and property lists capture them.
        /// </summary>
        static ConstantSourceFloatBlock()
        {
            ValueOutput = new DoublePortDescriptor("output", "Value", PortDirection.Out, AllowedPortModes.Both, null, 1, 1);
            ValueProperty = new StringBlockPropertyDescriptor("value", "Value", "The constant value", WorkflowPropertyAccess.DesignTimeRuntimeReadable, string.Empty, null, Array.Empty<IBlockDataType>());

            TYPE = new PersistentBlockType(
                typeId: "constant-source-float",
                blockName: "Float Source",
                requiresScope: true,
                ports: new List<IPortDescriptor>() { ValueOutput }.AsReadOnly(),
                properties: new List<BlockPropertyDescriptor>() { ValueProperty }.AsReadOnly()
            );
        }
    }
}
