/*
 * Acts in one of two ways, chosen by which port the block has. With an InputPort data port, it
 * writes the triggering port's current value onto that port. Otherwise, with an Execute event-out
 * port, it triggers that port.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Data.Source
{
    internal sealed class DuplicatorRuntimeBlock : RuntimeBlock
    {
        public DuplicatorRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, System.Guid blockId, object lastModificationToken, Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid runtimeId)

            : base(owner, creator, DuplicatorDescriptor.Descriptor, blockId, lastModificationToken, scheduleMode, runtimeId)
        {

        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out System.Collections.Generic.List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            bool somethingChanged = false;
            waitingForBlocks = null;
            RuntimeDataPort tmpPort = GetPort(DuplicatorDescriptor.InputPort) as RuntimeDataPort;
            if (tmpPort != null)
            {
                somethingChanged = true;
                // The initiator must be a RuntimeDataPort on this path, or the cast throws.
                RuntimeDataPort input = (RuntimeDataPort)initiator;
                tmpPort.SetValueFromOwner(this, input.CurrentValue);
            }
            else
            {
                RuntimeEventOutPort ePort = GetPort(DuplicatorDescriptor.Execute) as RuntimeEventOutPort;
                if (ePort != null)
                {
                    somethingChanged = true;
                    ePort.Trigger();
                }
            }
            // False only when neither port exists, in which case nothing was done.
            return somethingChanged;
        }



    }
}
