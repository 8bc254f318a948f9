using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.DynamicSignal;

/// <summary>
/// The absolute value input that PersistentWorkflowModelUpdater4To5 adds to dynamic signal blocks
/// (see DynamicSignalUtil.NeedsAbsolutePort). Its saved identifier is not in the repository, so
/// the name stands in for it.
/// </summary>
public static class EcAbsolute
{
    public static readonly DoublePortDescriptor Port = new DoublePortDescriptor("Absolute", "Absolute", PortDirection.In);
}
