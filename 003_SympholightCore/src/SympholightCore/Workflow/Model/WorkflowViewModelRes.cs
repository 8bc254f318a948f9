namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Names and texts of the workflow's event, data and time blocks.
    /// </summary>
    internal static class WorkflowViewModelRes
    {
        public const string New = "New";

        public const string HierarchyRoot = "Logic";

        public const string HierarchyEvents = "Events";

        public const string HierarchyKeywords = "event trigger template";

        public const string BlockProperty_BlockCategory = "Block";

        public const string BlockProperty_DisplayName_DisplayName = "Display name";

        public const string BlockProperty_DisplayName_Description = "The name shown on the block.";

        public const string EventTrigger = "Trigger";

        public const string Result = "Result";

        public const string Invert = "Invert";

        public const string SetEventBlock_DisplayName = "Set Event";

        public const string SetEventBlock_HierarchyGroup = "Set Event";

        public const string SetEventBlock_DataPort = "Data";

        public const string SetEventBlock_Value = "Value";

        public const string SetEventBlock_Value_Description = "The value sent with the event.";

        public const string GetEventBlock_DisplayName = "Get Event";

        public const string GetEventBlock_DisplayName_Description = "The event whose value the block reads.";

        public const string GetEventBlock_HierarchyGroup = "Get Event";

        public const string TimeConditionBlock_TypeName = "TimeConditionBlock";

        public const string TimeConditionBlock_DisplayName = "Time Condition";

        public const string TimeConditionBlock_Invert_Description = "Inverts the result: true outside the configured time instead of inside it.";
    }
}
