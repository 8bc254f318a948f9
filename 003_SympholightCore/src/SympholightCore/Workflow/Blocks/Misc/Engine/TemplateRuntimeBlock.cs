/*
 * Connects a template block's own ports and properties to input blocks inside the same workflow
 * model. A property identifier of the form "blockGuid:portName" is resolved to a
 * TemplateInputRuntimeBlock owning that port and stored in inputBlocks. After that, RunInternal
 * forwards each incoming value or event to the input block under the same identifier. Mappings are
 * refreshed when ports or properties are created or changed and after each model update, and they
 * are dropped on removal. Removing an output port also clears the callbacks of its output block.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Engine;

using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

public partial class TemplateRuntimeBlock : RuntimeBlock
{
    /// <summary>
    /// Keyed by the full port or property identifier. A later Attach with the same identifier
    /// replaces the earlier block.
    /// </summary>
    private readonly Dictionary<string, A.TemplateInputRuntimeBlock> inputBlocks = new Dictionary<string, A.TemplateInputRuntimeBlock>();
    private readonly Dictionary<string, A.TemplateOutputRuntimeBlock> outputBlocks = new Dictionary<string, A.TemplateOutputRuntimeBlock>();

    public TemplateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId,
                                object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance,
                                string targetId = null)
    : base(owner, notifyInitialized, TemplateBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
    {
    }

    /// <summary>
    /// Identifiers with no mapped input block are ignored. A mapped data port forwards its current
    /// value, and any other mapped port fires Trigger.
    /// </summary>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
        waitingForBlocks = null;
        if (initiator is RuntimePort port)
        {
            if (this.inputBlocks.TryGetValue(port.Identifier, out var inputBlock))
            {
                if (port is RuntimeDataPort dataPort)
                    inputBlock.SetValue(dataPort.CurrentValue);
                else
                    inputBlock.Trigger();
            }
        }
        else
        {
            // Anything that is not a port is assumed to be a property, so an initiator of another
            // type throws here.
            RuntimeBlockProperty property = (RuntimeBlockProperty)initiator;
            if (this.inputBlocks.TryGetValue(property.Identifier, out var inputBlock))
            {
                inputBlock.SetValue(property.Value);
            }
        }
        return true; // Executed without problems
    }

    protected override void OnPortCreated(RuntimePort port)
    {
        base.OnPortCreated(port);
        Attach(port);
    }

    protected override void OnPortRemoved(RuntimePort port)
    {
        base.OnPortRemoved(port);
        if (port.PortDescriptor.Direction == PortDirection.In)
        {
            this.inputBlocks.Remove(port.Identifier);
        }
        else
        {
            A.TemplateOutputRuntimeBlock outputBlock;
            if (this.outputBlocks.TryGetValue(port.Identifier, out outputBlock))
            {
                // Both callbacks are cleared, each through its own overload, so the output block
                // stops calling back into this template before its entry is removed.
                outputBlock.SetCallback((System.Action<object>)null);
                outputBlock.SetCallback((System.Action)null);
                this.outputBlocks.Remove(port.Identifier);
            }
        }
    }

    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
        base.OnPropertyCreated(property);
        Attach(property);
    }

    protected override void OnPropertyRemoved(RuntimeBlockProperty property)
    {
        base.OnPropertyRemoved(property);
        this.inputBlocks.Remove(property.Identifier);
    }

    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
        base.OnPropertyChanged(property);
        Attach(property);
    }

    /// <summary>
    /// Re-attaches every port and property once a model update finishes. An identifier whose target
    /// block could not be found earlier is mapped now if that block exists.
    /// </summary>
    protected override void OnModelUpdateEnded()
    {
        base.OnModelUpdateEnded();
        for (int i = 0; i < this.Ports.Count; i++)
        {
            Attach(this.Ports[i]);
        }
        for (int i = 0; i < this.Properties.Count; i++)
        {
            Attach(this.Properties[i]);
        }
    }

    private void Attach(RuntimeBlockProperty property)
    {
        // Identifiers that do not split into exactly two parts are skipped, for example "a:b:c". A
        // first part that is not a valid Guid makes Guid.Parse throw.
        string[] parts = property.Identifier.Split(':');
        if (parts.Length == 2)
        {
            Guid blockId = Guid.Parse(parts[0]);
            RuntimeBlock block = Owner.FindBlock(blockId);
            A.TemplateInputRuntimeBlock inputBlock = block as A.TemplateInputRuntimeBlock;
            // The entry is stored only if the found block is a TemplateInputRuntimeBlock that has
            // a port named by the second part. Otherwise any existing entry for the identifier is
            // left as it is.
            if (((RuntimeBlock)inputBlock)?.FindPort(parts[1]) != null)
            {
                inputBlocks[property.Identifier] = inputBlock;
                // Pushes the property's current value at once. Exceptions are swallowed so that
                // the mapping stays in place even when this first write fails, for example on a
                // type mismatch.
                try
                {
                    inputBlock.SetValue(property.Value);
                }
                catch { }
            }
        }
    }
}
