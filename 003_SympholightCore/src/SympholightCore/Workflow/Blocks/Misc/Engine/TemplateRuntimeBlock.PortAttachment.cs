namespace SympholightCore.Workflow.Blocks.Misc.Engine;

using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

public partial class TemplateRuntimeBlock
{
    /// <summary>
    /// Joins an outer port, identified as "blockGuid:portId", to the inner block it stands for: an
    /// input port to the inner input block that has the port, an output port to the inner output
    /// block, whose values and events then come out of this port. Identifiers without exactly one
    /// ':' are ignored, as for properties.
    /// </summary>
    private void Attach(RuntimePort port)
    {
        string[] parts = port.Identifier.Split(':');
        if (parts.Length != 2)
        {
            return;
        }

        RuntimeBlock block = Owner.FindBlock(Guid.Parse(parts[0]));
        if (port.PortDescriptor.Direction == PortDirection.In)
        {
            A.TemplateInputRuntimeBlock inputBlock = block as A.TemplateInputRuntimeBlock;
            if (((RuntimeBlock)inputBlock)?.FindPort(parts[1]) != null)
            {
                this.inputBlocks[port.Identifier] = inputBlock;
            }
            return;
        }

        A.TemplateOutputRuntimeBlock outputBlock = block as A.TemplateOutputRuntimeBlock;
        if (outputBlock == null)
        {
            return;
        }

        this.outputBlocks[port.Identifier] = outputBlock;
        if (port is RuntimeDataPort dataPort)
        {
            outputBlock.SetCallback((Action<object>)(value => dataPort.SetValueFromOwner(this, value)));
        }
        else if (port is RuntimeEventOutPort eventPort)
        {
            outputBlock.SetCallback((Action)(() => eventPort.Trigger()));
        }
    }
}
