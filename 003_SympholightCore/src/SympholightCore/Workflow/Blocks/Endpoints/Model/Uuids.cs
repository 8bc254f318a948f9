namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
    /// <summary>
    /// Identifiers of the GlassTouch's own on/off button ports, which other buttons of a panel
    /// stand for.
    /// </summary>
    internal static class Uuids
    {
        public static readonly string ButtonOnOffIsPressed = GlassTouchBlock.GetButtonIsPressedIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffPushShort = GlassTouchBlock.GetButtonShortPushIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffPushLongStart = GlassTouchBlock.GetButtonLongPushStartIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffPushLongStop = GlassTouchBlock.GetButtonLongPushStopIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffPushDoublePress = GlassTouchBlock.GetButtonDoublePressIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffToggleOn = GlassTouchBlock.GetButtonToggleOnIdentifier("ButtonOnOff");
        public static readonly string ButtonOnOffToggleOff = GlassTouchBlock.GetButtonToggleOffIdentifier("ButtonOnOff");
    }
}
