/*
 * Runtime of the divide block. It reads the dividend from its input port and the divisor from the
 * second numbered operand, which may be a property or a port. It then divides and writes the
 * quotient to the output port. If the dividend is still pending, the run returns with no output,
 * and a zero divisor throws.
 */
using Mathos.Parser;
using System.Collections.Generic;
using System;
using Torverex.Contracts;
using SympholightCore.Workflow.Blocks.Math.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
    /// <summary>
    /// Runtime of the division block (including zero division care)
    /// </summary>
    internal class DivideBlock : MathOperationBlock
    {
        public DivideBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notifyInitialized,
            Guid cloningToken,
            object registrationModelIdentifier,
            WorkflowScheduleModes scheduleModes,
            Guid id)
            : base(model, notifyInitialized, Model.DivideBlock.Type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
        }

        #region Dynamics
        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // A disabled block does nothing and reports no wait.
            if (!Enabled)
                return true;

            double dividend = inputParseValue<double, double>(DivideBlockDescriptor.DividendInputPort, out waitingForBlocks);
            // While the dividend's source blocks are pending, the run ends without a quotient, and
            // the caller gets those blocks through waitingForBlocks.
            if (waitingForBlocks != null && waitingForBlocks.Count > 0)
                return true;

            //get input parameters
            double divisor = 1d;
            // The divisor defaults to 1. It is taken from the Input2 property when that property
            // has a value, and otherwise from the Input2 port's current value. A value that is not
            // a boxed double makes the cast throw.
            object propertyValue = this.GetProperty(string.Format(InputPortIdentifierFormat, 2))?.Value;
            if (propertyValue != null)
                divisor = (double)propertyValue;
            else
            {
                object portValue = (this.GetPort(string.Format(InputPortIdentifierFormat, 2)) as RuntimeDataPort)?.GetCurrentValue();
                if (portValue != null)
                    divisor = (double)portValue;
            }

            // double.Epsilon is the smallest positive double, so only a divisor of exactly 0 or -0
            // throws here. NaN compares false and goes on to the division.
            if (System.Math.Abs(divisor) < (double.Epsilon))
                throw new DivideByZeroException("Divisor is zero or less than epsilon, cannot continue.");
            else
            dividend = dividend / divisor;

            // For example, a dividend of 7 and a divisor of 2 put 3.5 on the Quotient port.
            this.GetPort<double, double>(DivideBlockDescriptor.QuotientOutputPort).SetValueFromOwner(this, dividend);

            return true;
        }

        #endregion Dynamics
    }
}
