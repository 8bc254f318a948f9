namespace Torverex.Dali
{
    /// <summary>
    /// The IDs of the properties of a DALI device in the line engine. The properties of an input
    /// device's instances are named by the instance's prefix followed by the base ID.
    /// </summary>
    public static class DaliDevicePropertyIds
    {
        public const string PropIdMemoryBanks = "MemoryBanks";

        public const string PropIdInpInstanceValuePollRateInMs = "ValuePollRateInMs";
        public const string PropIdInpInstanceEventFilter = "EventFilter";

        public const string PropIdInpInstanceLsReportTimer = "LsReportTimer";
        public const string PropIdInpInstanceLsHysteresis = "LsHysteresis";
        public const string PropIdInpInstanceLsDeadtimeTimer = "LsDeadtimeTimer";
        public const string PropIdInpInstanceLsHysteresisMin = "LsHysteresisMin";

        public const string PropIdInpInstancePbShortTimer = "PbShortTimer";
        public const string PropIdInpInstancePbDoubleTimer = "PbDoubleTimer";
        public const string PropIdInpInstancePbRepeatTimer = "PbRepeatTimer";
        public const string PropIdInpInstancePbStuckTimer = "PbStuckTimer";

        public const string PropIdInpInstanceOsHoldTimer = "OsHoldTimer";
        public const string PropIdInpInstanceOsReportTimer = "OsReportTimer";
        public const string PropIdInpInstanceOsDeadtimeTimer = "OsDeadtimeTimer";

        /// <summary>
        /// The prefix of the property IDs of input instance <paramref name="instanceNo"/>.
        /// </summary>
        public static string CreatePropIdInpInstancePrefix(byte instanceNo)
        {
            return "Inp" + instanceNo + ".";
        }
    }
}
