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

        public const string PropIdStatus = "Status";
        public const string PropIdStatusError = "StatusError";
        public const string PropIdRandomAddress = "RandomAddress";
        public const string PropIdValuesInitialized = "ValuesInitialized";
        public const string PropIdArgbVisualization = "ArgbVisualization";
        public const string PropIdMemoryBanksInfo = "MemoryBanksInfo";
        public const string PropIdGtin = "Gtin";

        public const string PropIdTargetLevel = "TargetLevel";
        public const string PropIdMinLevel = "MinLevel";
        public const string PropIdMaxLevel = "MaxLevel";
        public const string PropIdPowerOnLevel = "PowerOnLevel";
        public const string PropIdSystemFailureLevel = "SystemFailureLevel";
        public const string PropIdFadeTime = "FadeTime";
        public const string PropIdFadeRate = "FadeRate";
        public const string PropIdMemberOfGroups = "MemberOfGroups";

        public const string PropIdElectricPowerCurrent = "ElectricPowerCurrent";
        public const string PropIdElectricPowerLightOff = "ElectricPowerLightOff";
        public const string PropIdElectricPowerMin = "ElectricPowerMin";
        public const string PropIdElectricPowerMax = "ElectricPowerMax";
        public const string PropIdLuminancePercentCurrent = "LuminancePercentCurrent";

        public const string PropIdDt6SupportDimmingCurves = "Dt6SupportDimmingCurves";
        public const string PropIdDt6DimmingCurve = "Dt6DimmingCurve";
        public const string PropIdDt8SupportColorTemperature = "Dt8SupportColorTemperature";
        public const string PropIdDt8SupportColorRgb = "Dt8SupportColorRgb";
        public const string PropIdDt8ColorTemperatureTc = "Dt8ColorTemperatureTc";
        public const string PropIdDt8ColorTemperatureTcWarmest = "Dt8ColorTemperatureTcWarmest";
        public const string PropIdDt8ColorTemperatureTcCoolest = "Dt8ColorTemperatureTcCoolest";
        public const string PropIdDt8ColorRgbwInterpretationMode = "Dt8ColorRgbwInterpretationMode";
        public const string Dt8TemperatureTcTcMin = "Dt8TemperatureTcTcMin";
        public const string Dt8TemperatureTcTcMax = "Dt8TemperatureTcTcMax";
        public const string IsDt8TcResendEnabled = "IsDt8TcResendEnabled";
        public const string GeneralSupportFlags = "GeneralSupportFlags";
        public const string DeviceSupports = "DeviceSupports";

        public const string PropIdLsLuxCurrent = "LsLuxCurrent";
        public const string PropIdPirMotion = "PirMotion";

        public const string PropIdInpInstanceId = "InstanceId";
        public const string PropIdInpInstanceResolution = "Resolution";
        public const string PropIdInpInstanceEventPriority = "EventPriority";
        public const string PropIdInpInstancePbShortTimerTarget = "PbShortTimerTarget";
        public const string PropIdInpInstancePbDoubleTimerTarget = "PbDoubleTimerTarget";
        public const string PropIdInpInstanceAbIsSwitch = "AbIsSwitch";
        public const string PropIdInpInstanceAbDeadtimeTimer = "AbDeadtimeTimer";
        public const string PropIdInpInstanceAbReportTimer = "AbReportTimer";

        /// <summary>
        /// The prefix of the property IDs of input instance <paramref name="instanceNo"/>.
        /// </summary>
        public static string CreatePropIdInpInstancePrefix(byte instanceNo)
        {
            return "Inp" + instanceNo + ".";
        }

        /// <summary>
        /// The ID of property <paramref name="basePropertyId"/> of input instance
        /// <paramref name="instanceNo"/>.
        /// </summary>
        public static string CreatePropIdInpInstanceId(byte instanceNo, string basePropertyId)
        {
            return CreatePropIdInpInstancePrefix(instanceNo) + basePropertyId;
        }
    }
}
