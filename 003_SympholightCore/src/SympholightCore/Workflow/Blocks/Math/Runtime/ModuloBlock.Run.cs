using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Run method of the modulo block: the remainder of the dividend divided by the divisor
    /// (zero division care as the divide block).
    /// </summary>
    internal partial class ModuloBlock
    {
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // A disabled block returns success without changing its output.
            if (!Enabled)
                return true;

            double dividend = inputParseValue<double, double>(Model.ModuloBlock.DividendInputPort, out waitingForBlocks);
            if (waitingForBlocks != null && waitingForBlocks.Count > 0)
                return true;
            double divisor = operandParseValue(2, 1d);

            // A zero divisor fails the run and keeps the last remainder, as the divide block does.
            if (System.Math.Abs(divisor) < double.Epsilon)
                throw new DivideByZeroException("Divisor is zero or less than epsilon, cannot continue.");

            this.GetPort<double, double>(Model.ModuloBlock.RemainderOutputPort).SetValueFromOwner(this, dividend % divisor);

            return true;
        }
    }
}
