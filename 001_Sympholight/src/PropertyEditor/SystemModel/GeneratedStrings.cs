namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Names the device data factory looks up: property names of the selection objects, log names and message formats.
    /// The table with the texts is not in this tree: each entry gives back its own key.
    /// </summary>
    internal static class GeneratedStrings
    {
        public static string DaliBallastPowerOnPropertyName => nameof(DaliBallastPowerOnPropertyName);
        public static string DaliBallastRuntimePropertyName => nameof(DaliBallastRuntimePropertyName);
        public static string DaliBallastTLockoutPropertyName => nameof(DaliBallastTLockoutPropertyName);
        public static string DaliIntensityMaximumPropertyName => nameof(DaliIntensityMaximumPropertyName);
        public static string DaliMb2ScriptButtonAllKeywordName => nameof(DaliMb2ScriptButtonAllKeywordName);
        public static string DaliMb2ScriptGlobalAllKeywordName => nameof(DaliMb2ScriptGlobalAllKeywordName);
        public static string DaliMb2ScriptInstanceAllKeywordName => nameof(DaliMb2ScriptInstanceAllKeywordName);
        public static string DaliMemoryBank2ScriptPropName => nameof(DaliMemoryBank2ScriptPropName);
        public static string DaliMinimumLevelPropertyName => nameof(DaliMinimumLevelPropertyName);
        public static string DaliStdInputGenericChannelCountPropName => nameof(DaliStdInputGenericChannelCountPropName);
        public static string DaliStdInputGenericNameRefPropName => nameof(DaliStdInputGenericNameRefPropName);
        public static string DaliStdInputGenericRefOrderPropName => nameof(DaliStdInputGenericRefOrderPropName);
        public static string DaliStdInputGenericRefTypePropName => nameof(DaliStdInputGenericRefTypePropName);
        public static string DaliStdInputLightSensorLuxHysteresisPropName => nameof(DaliStdInputLightSensorLuxHysteresisPropName);
        public static string DaliStdInputLightSensorLuxLowerBoundPropName => nameof(DaliStdInputLightSensorLuxLowerBoundPropName);
        public static string DaliStdInputLightSensorLuxUpperBoundPropName => nameof(DaliStdInputLightSensorLuxUpperBoundPropName);
        public static string DaliStdInputOccupancyPirSamplingSpeedPropName => nameof(DaliStdInputOccupancyPirSamplingSpeedPropName);
        public static string DaliStdInputOccupancySensorLuxHysteresisPropName => nameof(DaliStdInputOccupancySensorLuxHysteresisPropName);
        public static string DaliStdInputOccupancySensorLuxLowerBoundPropName => nameof(DaliStdInputOccupancySensorLuxLowerBoundPropName);
        public static string DaliStdInputOccupancySensorLuxUpperBoundPropName => nameof(DaliStdInputOccupancySensorLuxUpperBoundPropName);
        public static string DaliStdInputOccupancySensorOccupiedDelayUpperBoundPropName => nameof(DaliStdInputOccupancySensorOccupiedDelayUpperBoundPropName);
        public static string DaliStdInputOccupancySensorOnDelayUpperBoundPropName => nameof(DaliStdInputOccupancySensorOnDelayUpperBoundPropName);
        public static string DaliStdInputPushButtonClusterNumberPropName => nameof(DaliStdInputPushButtonClusterNumberPropName);
        public static string DaliStdInputPushButtonIncludeDoublePressesPropName => nameof(DaliStdInputPushButtonIncludeDoublePressesPropName);
        public static string DaliStdInputPushButtonIncludeLongPressRepeatPropName => nameof(DaliStdInputPushButtonIncludeLongPressRepeatPropName);
        public static string DaliStdInputPushButtonIncludeLongPressStartPropName => nameof(DaliStdInputPushButtonIncludeLongPressStartPropName);
        public static string DaliStdInputPushButtonIncludeLongPressStopPropName => nameof(DaliStdInputPushButtonIncludeLongPressStopPropName);
        public static string DaliStdInputPushButtonIncludeShortPressesPropName => nameof(DaliStdInputPushButtonIncludeShortPressesPropName);
        public static string DaliStdInputPushButtonIncludeTriplePressesPropName => nameof(DaliStdInputPushButtonIncludeTriplePressesPropName);
        public static string DaliStdInputPushButtonLongPressDelayPropName => nameof(DaliStdInputPushButtonLongPressDelayPropName);
        public static string DaliStdInputPushButtonRepeatTimerPropName => nameof(DaliStdInputPushButtonRepeatTimerPropName);
        public static string DaliStdInputPushButtonShortPressIntervalPropName => nameof(DaliStdInputPushButtonShortPressIntervalPropName);
        public static string DaliTotalRuntimePropertyName => nameof(DaliTotalRuntimePropertyName);
        public static string InpButtonEventPropertyName => nameof(InpButtonEventPropertyName);
        public static string InpButtonModePropertyName => nameof(InpButtonModePropertyName);
        public static string InpButtonNumberPropertyName => nameof(InpButtonNumberPropertyName);
        public static string InpButtonPairPropertyName => nameof(InpButtonPairPropertyName);
        public static string InpCrossLightSensorHysteresisPropertyName => nameof(InpCrossLightSensorHysteresisPropertyName);
        public static string InpCrossLightSensorOffLuxPropertyName => nameof(InpCrossLightSensorOffLuxPropertyName);
        public static string InpCrossLightSensorOnLuxPropertyName => nameof(InpCrossLightSensorOnLuxPropertyName);
        public static string InpLightSensorCalibrationPropertyName => nameof(InpLightSensorCalibrationPropertyName);
        public static string InpLightSensorRangePropertyName => nameof(InpLightSensorRangePropertyName);
        public static string InpLightSensorResolutionPropertyName => nameof(InpLightSensorResolutionPropertyName);
        public static string InpPirRangeFeetPropertyName => nameof(InpPirRangeFeetPropertyName);
        public static string InpPirSensitivityPropertyName => nameof(InpPirSensitivityPropertyName);
        public static string InpTypePropertyName => nameof(InpTypePropertyName);
        public static string KernelLogCategory => nameof(KernelLogCategory);
        public static string SystemLoggerName => nameof(SystemLoggerName);
        public static string daliBallastCounterPropertyName => nameof(daliBallastCounterPropertyName);
        public static string daliBallastDt06PropertyName => nameof(daliBallastDt06PropertyName);
        public static string daliBallastDt08PropertyName => nameof(daliBallastDt08PropertyName);
        public static string daliBallastMaxTcPropertyName => nameof(daliBallastMaxTcPropertyName);
        public static string daliBallastMeasuredPropertyName => nameof(daliBallastMeasuredPropertyName);
        public static string daliBallastMinTcPropertyName => nameof(daliBallastMinTcPropertyName);
        public static string daliBallastResetPropertyName => nameof(daliBallastResetPropertyName);
        public static string genericDeviceAllFlipRotationPropertyName => nameof(genericDeviceAllFlipRotationPropertyName);
        public static string genericDeviceAllShowPropertyName => nameof(genericDeviceAllShowPropertyName);
        public static string genericDeviceAllUsePropertyName => nameof(genericDeviceAllUsePropertyName);
        public static string invalidLayoutDimensionsErrorFormat => nameof(invalidLayoutDimensionsErrorFormat);
        public static string rotationXPropertyName => nameof(rotationXPropertyName);
        public static string rotationXRelativePropertyName => nameof(rotationXRelativePropertyName);
        public static string rotationYPropertyName => nameof(rotationYPropertyName);
        public static string rotationYRelativePropertyName => nameof(rotationYRelativePropertyName);
        public static string rotationZPropertyName => nameof(rotationZPropertyName);
        public static string rotationZRelativePropertyName => nameof(rotationZRelativePropertyName);
        public static string xPositionPropertyName => nameof(xPositionPropertyName);
        public static string xRelativePositionPropertyName => nameof(xRelativePositionPropertyName);
        public static string yPositionPropertyName => nameof(yPositionPropertyName);
        public static string yRelativePositionPropertyName => nameof(yRelativePositionPropertyName);
        public static string zPositionPropertyName => nameof(zPositionPropertyName);
        public static string zRelativePositionPropertyName => nameof(zRelativePositionPropertyName);
    }
}
