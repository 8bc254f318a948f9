using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// The ports and inputs that target-based block types (e.g. the DALI line input blocks) put
    /// first: the target's id and name, and the target's health with its message; the target can
    /// be chosen by id or by name.
    /// </summary>
    internal static class TargetBasedBlockTypes
    {
        public static readonly StringPortDescriptor TargetIdPort = new StringPortDescriptor("TargetIdOut", "Target Id", PortDirection.Out, AllowedPortModes.Active);

        public static readonly StringPortDescriptor TargetNamePort = new StringPortDescriptor("TargetNameOut", "Target Name", PortDirection.Out, AllowedPortModes.Active);

        public static readonly BoolPortDescriptor HealthPort = new BoolPortDescriptor("Health", "Health", PortDirection.Out, AllowedPortModes.Active);

        public static readonly StringPortDescriptor HealthMessagePort = new StringPortDescriptor("HealthMessage", "Health Message", PortDirection.Out, AllowedPortModes.Active);

        public static readonly InterchangeableInputDescriptor TargetIdInput = new InterchangeableInputDescriptor(
            new StringPortDescriptor("TargetIdIn", "Target Id", PortDirection.In, AllowedPortModes.Passive),
            new StringBlockPropertyDescriptor("TargetIdIn", "Target Id", "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, null),
            InterchangeableInputType.Property);

        public static readonly InterchangeableInputDescriptor TargetNameInput = new InterchangeableInputDescriptor(
            new StringPortDescriptor("TargetNameIn", "Target Name", PortDirection.In, AllowedPortModes.Passive),
            new StringBlockPropertyDescriptor("TargetNameIn", "Target Name", "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, null),
            InterchangeableInputType.Property);
    }
}
