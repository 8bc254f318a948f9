/*
 * Declares the descriptor of the math-values kernel block type, built once in the static
 * constructor. It combines the predefined execution and completed ports with one event input port
 * and declares no properties, so the type has exactly three ports.
 */
using SympholightCore.Resources;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Collections;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Persistence;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Sympholight.Workflow.BlockTypes
{
    internal static class MathValues
    {
        // Blocktype descriptors
        public static readonly IBlockType Descriptor;

        // Port descriptors
        public static readonly EventInPortDescriptor InputSetDescriptor;

        /// <summary>
        /// Runs once before the class is first used, so InputSetDescriptor is set before it goes
        /// into the port array.
        /// </summary>
        static MathValues()
        {
            InputSetDescriptor = new EventInPortDescriptor("Value",// ID
                "Target",// Name
                null); // AttributeDescriptors

            var portDescriptors = new IPortDescriptor[] { PredefinedPortDescriptors.ExecutionDescriptor, PredefinedPortDescriptors.CompletedDescriptor, InputSetDescriptor };
            Descriptor = new KernelSystemModuleType("KernelMathValues", // ID
                MathValuesResources.MathValuesName, // Name
                false, // MultipleCompletes
                portDescriptors, // portDescriptors
                null, // PropertyDescriptors
                null); // InterchangeableInputDescriptors
        }
    }
}
