/*
 * Computes the OR of every boolean operand, optionally inverts it, and writes the outcome to the
 * Result port. Operands are all boolean data ports other than Result, then the boolean properties
 * other than Negate and ShowNegate when no port gave true. The _negate field, kept by
 * OnPropertyChanged, decides the inversion, and every property change schedules a new run.
 */
using System.Collections.Generic;

using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Logic
{
    internal sealed class NotRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeDataPort<bool> _result;


        /// <summary>
        /// Copy of the Negate property. It stays false until that property changes.
        /// </summary>
        private bool _negate = false;

        protected override bool RunInternal(object initiator, object initiatorDescriptor, Engine.RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            bool result = false;
            // Waiting ports are left out of the OR, but their blocks are collected, so no result
            // is written this run.
            for (int i = 0; i < Ports.Count; ++i)
            {
                var operand = Ports[i] as RuntimeDataPort<bool>;
                if (operand != null && operand != _result)
                {
                    List<RuntimeBlock> waitingForBlocksHere;
                    bool operandValue;
                    operand.GetValue(operand, out operandValue, out waitingForBlocksHere);
                    if (waitingForBlocksHere == null)
                    {
                        result |= operandValue;
                    }
                    else // Recompute this whole thing with new values when someone that we are waiting for gets new vaCompute value.
                    {
                        if (waitingForBlocks == null)
                        {
                            waitingForBlocks = new List<RuntimeBlock>();
                        }
                        waitingForBlocks.AddRange(waitingForBlocksHere);
                    }
                }
            }

            if (!result)
            {
                // Properties are consulted only when no ready port gave true, and the loop stops
                // at the first true property.
                for (int i = 0; i < Properties.Count; ++i)
                {
                    var operand = Properties[i] as RuntimeBlockProperty<bool>;
                    if (operand != null && operand.Descriptor != NotDescriptor.Negate && operand.Descriptor != NotDescriptor.ShowNegate)
                    {
                        result = operand.Value;
                        if (result) // Short circut the or operation.
                            break;
                    }
                }
            }

            // Only write result out if we've completed the expression.  Otherwise wait for
            // the operands to request the recompute.
            if (waitingForBlocks == null)
            {
                // Example: operands false and true give true, which is written as false when
                // _negate is set. All-false operands with _negate set give true.
                if (_negate) result = !result;   // NOT logic operation

                _result.SetValueFromOwner(this, result);
            }

            return true;
        }

        /// <summary>
        /// Both branches schedule this block, so any property change leads to a new run.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (NotDescriptor.Negate == property.Descriptor)
            {
                // Changing Negate schedules a run, so the output flips at once.
                _negate = (bool)property.Value;
                Owner.ScheduleBlock(this);
            }
            else
            {
                Owner.ScheduleBlock(this);
            }
        }

        public NotRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid blockId, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)

            : base(owner, creator, NotDescriptor.Descriptor, blockId, lastModificationToken, scheduleMode, runtimeId)
        {
            _result = GetPort<bool, bool>(NotDescriptor.Result);
        }
    }
}
