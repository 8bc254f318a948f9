using System;
using JetBrains.Annotations;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model;

public sealed class DesignTimeEventInPort : DesignTimePort, IDesignTimeEventInPort
{
    /// <summary>
    /// Invoked when the attached block is in play mode (user programmed actions)
    /// This is to allow the block to recalibrate outputs as it may not know that an input port
    /// has been updated
    /// </summary>
    public event EventHandler? InputEventExecutionRequested;

    public DesignTimeEventInPort([NotNull] EventInPortDescriptor portDescriptor, [NotNull] IDesignTimeBlock owner)
        : base(portDescriptor, owner)
    {
        // No additional initialization required.
    }

    public void OnInputEventExecutionRequested()
    {
        // The handler list is read once, so raising with no subscribers does nothing and cannot
        // fail if the last handler unsubscribes mid-call.
        InputEventExecutionRequested?.Invoke(this, EventArgs.Empty);
    }
}
