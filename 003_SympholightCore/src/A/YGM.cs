/*
 * Lets code outside the workflow feed a template's input block. SetValue writes into its Data port
 * and Trigger fires its Event port. The port references are taken in the constructor and then kept
 * current by OnPortCreated and OnPortRemoved. This means each call returns false, instead of
 * failing, while the port it needs does not exist.
 */
namespace A;

using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;

internal sealed class TemplateInputRuntimeBlock : RuntimeBlock
{
    private RuntimeDataPort valuePort;
    private RuntimeEventOutPort triggerPort;
    public TemplateInputRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    : base(owner, notifyInitialized, TemplateInput.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, null)
    {
        this.valuePort = (RuntimeDataPort)GetPort((IPortDescriptor)TemplateInput.Data);
        this.triggerPort = (RuntimeEventOutPort)GetPort((IPortDescriptor)TemplateInput.Event);
    }
    public bool SetValue<T>(T value)
    {
        bool result = false;
        if (this.valuePort != null)
        {
            // The cast requires T to match the port's value type exactly. A mismatch throws
            // InvalidCastException before anything is written.
            RuntimeDataPort<T> data = (RuntimeDataPort<T>)valuePort;
            data.SetValueFromOwner(this, value);
            result = true;
        }
        return result;
    }
    /// <summary>
    /// The untyped overload leaves any conversion to the port's own SetValueFromOwner.
    /// </summary>
    public bool SetValue(object value)
    {
        bool result = false;
        if (this.valuePort != null)
        {
            this.valuePort.SetValueFromOwner(this, value);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Returns false when there is no event port, and otherwise returns whatever the port's Trigger
    /// reports.
    /// </summary>
    public bool Trigger()
    {
        bool result = false;
        if (this.triggerPort != null)
        {
            result = this.triggerPort.Trigger();
        }
        return result;
    }
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
        waitingForBlocks = null;
        return true; // Executed without problems
    }
    protected override void OnPortRemoved(RuntimePort port)
    {
        base.OnPortRemoved(port);
        // Each removal clears at most one reference. The early return skips the Event check once
        // the Data port has matched.
        if (port.PortDescriptor == TemplateInput.Data)
        {
            this.valuePort = null;
            return;
        }

        if (port.PortDescriptor == TemplateInput.Event)
        {
            this.triggerPort = null;
        }
    }

    protected override void OnPortCreated(RuntimePort port)
    {
        base.OnPortCreated(port);
        if (port.PortDescriptor == TemplateInput.Data)
        {
            this.valuePort = (RuntimeDataPort)port;
            return;
        }

        if (port.PortDescriptor == TemplateInput.Event)
        {
            this.triggerPort = (RuntimeEventOutPort)port;
        }
    }
}

internal sealed class TemplateInputRuntimeBlockFactory : RuntimeBlockFactory
{
    private TemplateInputRuntimeBlockFactory() : base(TemplateInput.Type) { }
    public static TemplateInputRuntimeBlockFactory Instance = new TemplateInputRuntimeBlockFactory();
    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
    {
        return new TemplateInputRuntimeBlock(owner, notifyInitialized, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance);
    }
}
