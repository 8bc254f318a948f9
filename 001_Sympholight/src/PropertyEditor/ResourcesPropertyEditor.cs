namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// Names of the DALI input rows of the property panel; each key names the property of the
    /// selection object that shows the attribute, so a change refreshes that row.
    /// </summary>
    internal static class ResourcesPropertyEditor
    {
        public const string DALIInput_ReportTimer = "ReportTimer";
        public const string DALIInput_DeadtimeTimer = "DeadtimeTimer";
        public const string DALIInput_ValuePollRate = "ValuePollRateInSeconds";
        public const string DALIInput_EventPriority = "EventPriority";
        public const string DALIInput_EventFilter = "EventFilter";
        public const string DALIInput_LuxMin = "LuxMin";
        public const string DALIInput_LuxMax = "LuxMax";
        public const string DALIInput_Hysteresis = "Hysteresis";
        public const string DALIInput_HysteresisMin = "HysteresisMin";
        public const string DALIInputDevice_MemoryBanks = "MemoryBanks";
    }
}
