namespace SympholightCore.Workflow.Properties
{
    /// <summary>
    /// Texts shown on workflow blocks.
    /// </summary>
    internal static class Strings
    {
        public const string Workflow_NextEvent = "Next event: ";

        public const string Workflow_NeverFires = "Never fires";

        public const string Workflow_InvalidTrigger = "Invalid trigger";

        public const string HierarchyBlocksModbus = "Modbus";

        public const string HierarchyBlocksModbusDevice = "Modbus Device";

        public const string HierarchyBlockDataFlow = "Reads and writes the values of a Modbus device.";

        public const string DefaultModbusBlockName = "Modbus Device";

        public const string CouldNotFindDesignTimeBlock = "The device configuration of the block changed";

        public const string InfoBlockWarningUpdateNeeded = "the block's values need an update";
    }
}
