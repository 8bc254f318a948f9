namespace SympholightCore.Workflow.Model.Descriptors;

/// <summary>
/// The event input and its pulse-mode property that the workflow model updaters (4To5, 5To6) give
/// blocks whose trigger became an event. Holds only what the updaters read; the identifiers are
/// not in the repository, so the member names stand in for them.
/// </summary>
public static class BlockEventInputDescriptor
{
    public static readonly EventInPortDescriptor EventInput = new EventInPortDescriptor("EventInput", "Event input");

    public static readonly BoolBlockPropertyDescriptor PulseMode = new BoolBlockPropertyDescriptor("PulseMode", "Pulse mode", false, WorkflowPropertyAccess.DesignTimeOnly, "Pulse mode");
}
