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

        public const string CategoryKey_Schedule = "Schedule";

        public const string CategoryKey_Special = "Special";

        public const string Misc = "Misc";

        public const string PortTrigger = "Trigger";

        public const string PortTriggerDescription = "Trigger";

        public const string AstronomicTriggerDisplayName = "Astronomic Trigger";

        public const string AstronomicTriggerDescription = "Fires at sunrise, sunset, noon or the begin or end of a twilight at a location.";

        public const string PortAstronomicTriggerDateTime = "NextEventDateTime";

        public const string PortAstronomicTriggerDateTimeDescription = "Next Event Date Time";

        public const string AstronomicConditionDisplayName = "Astronomic Condition";

        public const string AstronomicConditionDescription = "Tells on its trigger whether the astronomic event is now.";

        public const string PortAstronomicConditionResult = "Result";

        public const string PortAstronomicConditionResultDescription = "Result";
    }
}
