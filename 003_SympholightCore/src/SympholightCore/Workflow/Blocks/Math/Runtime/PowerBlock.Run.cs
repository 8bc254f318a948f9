using System.Collections.Generic;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Run method of the power block: the base raised to the exponent.
    /// </summary>
    internal partial class PowerBlock
    {
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // A disabled block returns success without changing its output.
            if (!Enabled)
                return true;

            double value = inputParseValue<double, double>(Model.PowerBlock.BaseInputPort, out waitingForBlocks);
            if (waitingForBlocks != null && waitingForBlocks.Count > 0)
                return true;
            double exponent = operandParseValue(2, 1d);

            this.GetPort<double, double>(Model.PowerBlock.ResultOutputPort).SetValueFromOwner(this, System.Math.Pow(value, exponent));

            return true;
        }
    }
}
