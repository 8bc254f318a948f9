using System;
using JetBrains.Annotations;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model;

public sealed class DesignTimeEventOutPort : DesignTimePort, IDesignTimeEventOutPort
{
    /// <summary>
    /// Invoked when the attached block is in play mode (user programmed actions)
    /// </summary>
    public event EventHandler? OutputEventExecutionRequested;

    public DesignTimeEventOutPort([NotNull] EventOutPortDescriptor portDescriptor, [NotNull] IDesignTimeBlock owner) : base(
        portDescriptor, owner)
    {
    }

    public void OnOutputEventExecutionRequested()
    {
        // The port itself is passed as sender, so one handler shared across ports can tell which
        // one fired; no event data is carried.
        OutputEventExecutionRequested?.Invoke(this, EventArgs.Empty);
    }
}
