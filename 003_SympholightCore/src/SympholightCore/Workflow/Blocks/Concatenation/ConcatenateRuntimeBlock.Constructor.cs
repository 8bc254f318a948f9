using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Concatenation
{
    /// <summary>
    /// The half of the concatenation runtime block that was in no file: its constructor and the
    /// value-prepending switch.
    /// </summary>
    internal sealed partial class ConcatenateRuntimeBlock
    {
        public ConcatenateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifier, Guid blockId, object blockDescriptorInstance, WorkflowScheduleModes scheduleMode, Guid scheduleModeGroupId)
            : base(owner, notifier, Concatenate.Descriptor, blockId, blockDescriptorInstance, scheduleMode, scheduleModeGroupId)
        {
            resultPort = GetPort<string, string>(Concatenate.ResultPort);
            resultFormatProp = (RuntimeBlockProperty<string>)GetProperty(Concatenate.ResultFormatProperty);
            OnResultFormatChanged(resultFormatProp.Value);
        }

        private bool IsValuePrepending()
        {
            return ((RuntimeBlockProperty<bool>)GetProperty(Concatenate.ValuePrependingProperty)).Value;
        }
    }
}
