/*
 * Forwards what reaches a template's output block to outside code through two callbacks. One
 * receives data values and the other receives events. Whoever owns the callbacks sets them with
 * the SetCallback overloads. A block created by the singleton factory has no callbacks until then.
 */
namespace A;

using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;

internal sealed class TemplateOutputRuntimeBlock : RuntimeBlock
{
    private Action triggerCallback;
    private Action<object> valueCallback;
    public TemplateOutputRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    : base(owner, notifyInitialized, TemplateOutput.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null)
    {
    }

    public void SetCallback(Action<object> callback)
    {
        this.valueCallback = callback;
    }

    /// <summary>
    /// The two overloads differ only in delegate type, so a caller passing null has to cast it to
    /// choose which callback to clear.
    /// </summary>
    public void SetCallback(Action callback)
    {
        this.triggerCallback = callback;
    }

    /// <summary>
    /// The Data descriptor passes the initiating port's current value to the value callback. The
    /// Event descriptor calls the trigger callback. If the matching callback is unset, it throws
    /// instead of silently dropping the input. Any other descriptor returns false.
    /// </summary>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
        waitingForBlocks = null;
        bool result = false;
        if (initiatorDescriptor == TemplateOutput.Data)
        {
            if (this.valueCallback != null)
            {
                // For the Data descriptor the initiator is expected to be the data port itself, so
                // this cast throws for any other type.
                RuntimeDataPort port = (RuntimeDataPort)initiator;
                this.valueCallback(port.CurrentValue);
                result = true;
            }
            else
            {
                throw new InvalidOperationException($"Callback handler not assigned");
            }
        }

        else if (initiatorDescriptor == TemplateOutput.Event)
        {
            if (this.triggerCallback != null)
            {
                this.triggerCallback();
                result = true;
            }
            else
            {
                throw new InvalidOperationException($"Callback handler not assigned");
            }
        }
        return result;
    }
}

internal sealed class TemplateOutputRuntimeBlockFactory : RuntimeBlockFactory
{
    private TemplateOutputRuntimeBlockFactory() : base(TemplateOutput.Type) { }
    public static TemplateOutputRuntimeBlockFactory Instance = new TemplateOutputRuntimeBlockFactory();
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    {
        return new TemplateOutputRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
    }
}
