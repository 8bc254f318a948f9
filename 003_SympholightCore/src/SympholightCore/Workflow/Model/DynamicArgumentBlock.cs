using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// What the blocks with a variable number of arguments (sum/subtract, concatenation) share:
    /// the trigger port, the property counting the arguments, and the prefix of the arguments'
    /// identifiers, each being the prefix followed by the argument's 1-based number
    /// ("DynamicPort1").
    /// </summary>
    internal static class DynamicArgumentBlock
    {
        /// <summary>
        /// Eleven characters: the blocks read an argument's number from the twelfth character on.
        /// </summary>
        public const string PortNamePrefix = "DynamicPort";

        public static readonly EventInPortDescriptor TriggerPort = new EventInPortDescriptor("Trigger", "Trigger");

        public static readonly Int64BlockPropertyDescriptor ParameterCount = new Int64BlockPropertyDescriptor("ParameterCount", "Parameter count", 2L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Parameter count");
    }
}
