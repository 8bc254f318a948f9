using Torverex.Base.Data;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Properties that blocks bound to a target carry in addition to their type's own.
    /// </summary>
    public static class ScriptingBlockPropertyManager
    {
        /// <summary>
        /// The target (device, content object, ...) the block works on; the pair holds the target's
        /// id and the name shown for it.
        /// </summary>
        public static readonly StringDescriptionPairBlockPropertyDescriptor TargetId =
            new StringDescriptionPairBlockPropertyDescriptor("TargetId", "Target", null, WorkflowPropertyAccess.DesignTimeOnly, null);
    }
}
