using System.Collections.Generic;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Run method of the absolute value block: the input without its sign.
    /// </summary>
    internal partial class GetAbsoluteBlock
    {
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // A disabled block returns success without changing its output.
            if (!Enabled)
                return true;

            double value = inputParseValue<double, double>(Model.GetAbsoluteBlock.InputPort, out waitingForBlocks);
            if (waitingForBlocks != null && waitingForBlocks.Count > 0)
                return true;

            this.GetPort<double, double>(Model.GetAbsoluteBlock.ResultOutputPort).SetValueFromOwner(this, System.Math.Abs(value));

            return true;
        }
    }
}
