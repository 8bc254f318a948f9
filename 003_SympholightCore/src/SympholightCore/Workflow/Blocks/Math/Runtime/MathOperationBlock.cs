using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Base of the runtime math operation blocks
    /// </summary>
    internal abstract partial class MathOperationBlock : Block
    {
        /// <summary>
        /// Common base for the runtime math operation blocks; it only forwards construction to
        /// Block.
        /// </summary>
        protected MathOperationBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            IBlockType type,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }

        /// <summary>
        /// Identifier of the numbered operand inputs ("Input2" is the second operand); an operand
        /// is a port or a property of that identifier.
        /// </summary>
        protected const string InputPortIdentifierFormat = "Input{0}";

        /// <summary>
        /// An operand given as a property counts as soon as it changes.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            Evaluate(property);
        }

        /// <summary>
        /// Reads the operand on the port of <paramref name="descriptor"/>; blocks it still waits for
        /// are returned in <paramref name="waitingForBlocks"/>.
        /// </summary>
        protected TRuntimeValueType inputParseValue<TDesignTimeValueType, TRuntimeValueType>(
            DataPortDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, out List<RuntimeBlock> waitingForBlocks)
        {
            return GetValue(descriptor, out waitingForBlocks);
        }

        /// <summary>
        /// The numbered operand <paramref name="number"/>: its property's value when it is a
        /// property, else the current value of its port; <paramref name="defaultValue"/> when
        /// neither holds a value.
        /// </summary>
        protected double operandParseValue(int number, double defaultValue)
        {
            string identifier = string.Format(InputPortIdentifierFormat, number);
            object value = GetProperty(identifier)?.Value ?? (GetPort(identifier) as RuntimeDataPort)?.GetCurrentValue();
            return value != null ? (double)value : defaultValue;
        }
    }
}
