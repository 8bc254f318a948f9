/*
 * Computes the output of a logic-gate block at runtime and keeps the class summary's AND rule. A
 * run reads each bool input port and the counted bool properties, then writes the result, inverted
 * if set, to the output port. If any input port reports blocks it is still waiting for, those
 * blocks are gathered into waitingForBlocks and the output is left untouched. The invert flag is
 * read once in the constructor and then kept current by OnPropertyChanged, and each property
 * change schedules a new run.
 */
using System.Collections.Generic;
using System;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    /// <summary>
    /// AND gate over every boolean input port and every boolean property other than LogicGateBlocks.InvertOutputDescriptor and
    /// LogicGateBlocks.InputCountDescriptor, with an optional inverted result.
    /// </summary>
    internal sealed class AndGateRuntimeBlock : RuntimeBlock
    {
        public AndGateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(workflowModel, notifyInitialized, LogicGateBlocks.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
            this.resultPort = GetPort<bool, bool>(LogicGateBlocks.OutputPortDescriptor);
            // The flag is false when the invert property is missing or is not a bool property.
            this.isInverted = GetProperty(LogicGateBlocks.InvertOutputDescriptor) is RuntimeBlockProperty<bool> invert && invert.Value;
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool flag = true;
            for (int i = 0; i < base.Ports.Count; i++)
            {
                RuntimeDataPort<bool> runtimeDataPort = base.Ports[i] as RuntimeDataPort<bool>;
                if (runtimeDataPort != null)
                {
                    // The output port is itself a bool data port, so it is skipped to keep the
                    // result from feeding back into its own AND.
                    if (runtimeDataPort != this.resultPort)
                    {
                        List<RuntimeBlock> list;
                        bool value;
                        // A non-null list means the value is not ready yet, and the list names the
                        // blocks it depends on; only ready values take part in the AND.
                        runtimeDataPort.GetValue(runtimeDataPort, out value, out list);
                        if (list == null)
                        {
                            // Example: inputs true and false give true & false = false, and no
                            // later input can turn it back to true.
                            flag &= value;
                        }
                        else
                        {
                            // The list is created only on the first waiting port, so a null list
                            // after the loop means every input was ready.
                            if (waitingForBlocks == null)
                            {
                                waitingForBlocks = new List<RuntimeBlock>();
                            }
                            waitingForBlocks.AddRange(list);
                        }
                    }
                }
            }
            for (int j = 0; j < base.Properties.Count; j++)
            {
                RuntimeBlockProperty<bool> boolProperty = base.Properties[j] as RuntimeBlockProperty<bool>;
                if (boolProperty != null && boolProperty.Descriptor != LogicGateBlocks.InvertOutputDescriptor && boolProperty.Descriptor != LogicGateBlocks.InputCountDescriptor)
                {
                    // Counted bool properties join the same AND, so a single false property forces
                    // a false result even when all ports are true.
                    flag = (flag && boolProperty.Value);
                }
            }
            // While any input is waiting, the output keeps its previous value; the run still
            // returns true either way.
            if (waitingForBlocks == null)
            {
                if (this.isInverted)
                {
                    flag = !flag;
                }
                this.resultPort.SetValueFromOwner(this, flag);
            }
            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (LogicGateBlocks.InvertOutputDescriptor == property.Descriptor)
            {
                // Changing the invert flag stores it and schedules a run, so the output flips at
                // once.
                this.isInverted = (bool)property.Value;
                base.Owner.ScheduleBlock(this);
                return;
            }
            // Any other property change also reruns the block, because bool properties other than
            // invert can change the result.
            base.Owner.ScheduleBlock(this);
        }

        private readonly RuntimeDataPort<bool> resultPort;

        private bool isInverted;
    }
}
