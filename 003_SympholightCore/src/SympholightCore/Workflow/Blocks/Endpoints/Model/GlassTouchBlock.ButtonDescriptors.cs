using System;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model;

/// <summary>
/// The half of the GlassTouch descriptors that the block types (T6, T6R, T12) and the workflow
/// model updater name: the fixed on/off button ports, which the static constructor of the other
/// half creates, the per-button ports under the names the block types use, and the reading of the
/// per-button property identifiers.
/// </summary>
public static partial class GlassTouchBlock
{
    private const string IdentifierPrefix = "GlassTouchBlock.";

    private const string IsToggleButtonSuffix = ".IsToggleButton";

    /// <summary>
    /// The is-pressed output of the on/off button (created in the static constructor).
    /// </summary>
    public static readonly BoolPortDescriptor ButtonOnOffIsPressed;

    /// <summary>
    /// The LED state input of the on/off button (created in the static constructor).
    /// </summary>
    public static readonly Int64PortDescriptor LedOnOffState;

    /// <summary>
    /// The LED state input of a button.
    /// </summary>
    public static Int64PortDescriptor LedIsOnInput(string buttonName, string? buttonCustomDisplayName = null) => GetLedStateDescriptor(buttonName, buttonCustomDisplayName);

    /// <summary>
    /// The switch state of a button: the LED state input that shows it on the panel.
    /// </summary>
    public static Int64PortDescriptor ButtonSwitchState(string buttonName, string? buttonCustomDisplayName = null) => GetLedStateDescriptor(buttonName, buttonCustomDisplayName);

    public static BoolPortDescriptor ButtonIsPressed(string buttonName, string? buttonCustomDisplayName = null) => GetButtonIsPressedDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonShortPush(string buttonName, string? buttonCustomDisplayName = null) => GetButtonShortPushDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonIsShortPress(string buttonName, string? buttonCustomDisplayName = null) => GetButtonShortPushDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonLongPushStart(string buttonName, string? buttonCustomDisplayName = null) => GetButtonLongPushStartDescriptor(buttonName, buttonCustomDisplayName);

    /// <summary>
    /// A long press is reported when the long push starts.
    /// </summary>
    public static EventOutPortDescriptor ButtonIsLongPress(string buttonName, string? buttonCustomDisplayName = null) => GetButtonLongPushStartDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonLongPushStop(string buttonName, string? buttonCustomDisplayName = null) => GetButtonLongPushStopDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonDoublePress(string buttonName, string? buttonCustomDisplayName = null) => GetButtonDoublePressDescriptor(buttonName, buttonCustomDisplayName);

    public static EventOutPortDescriptor ButtonIsDoublePress(string buttonName, string? buttonCustomDisplayName = null) => GetButtonDoublePressDescriptor(buttonName, buttonCustomDisplayName);

    /// <summary>
    /// Whether a property identifier is the per-button property that a button of a block has in
    /// every model version (its toggle setting, <see cref="GetIsToggleButtonIdentifier"/>, whose
    /// display name carries the button's name), "GlassTouchBlock.{buttonId}.IsToggleButton".
    /// </summary>
    public static bool IsButtonDisplayNameIdentifier(string identifier) =>
        identifier != null
        && identifier.Length > IdentifierPrefix.Length + IsToggleButtonSuffix.Length
        && identifier.StartsWith(IdentifierPrefix, StringComparison.Ordinal)
        && identifier.EndsWith(IsToggleButtonSuffix, StringComparison.Ordinal);

    /// <summary>
    /// The button id of an identifier for which <see cref="IsButtonDisplayNameIdentifier"/> holds.
    /// </summary>
    public static string GetButtonIdFromDisplayNameIdentifier(string identifier) =>
        identifier.Substring(IdentifierPrefix.Length, identifier.Length - IdentifierPrefix.Length - IsToggleButtonSuffix.Length);
    private const string LedRepresentsInternalButtonStateSuffix = ".LedOnOffRepresentsInternalButtonState";

    /// <summary>
    /// The identifier of a button's toggle setting (with the LED on, the button toggles); for an
    /// empty index the suffix that the identifiers of all buttons end in.
    /// </summary>
    public static string GetIsLedOnIdentifier(string index) => index.Length == 0 ? IsToggleButtonSuffix : GetIsToggleButtonIdentifier(index);

    public static string GetIndexFromIsLedOnIdentifier(string identifier) => GetButtonIdFromDisplayNameIdentifier(identifier);

    /// <summary>
    /// The identifier of a button's LED-represents-button-state setting; for an empty index the
    /// suffix that the identifiers of all buttons (and the on/off button) end in.
    /// </summary>
    public static string GetIsLedRepresentingInternalButtonStateIdentifier(string index) => index.Length == 0 ? LedRepresentsInternalButtonStateSuffix : GetLedRepresentsInternalButtonStateIdentifier(index);

    public static string GetIndexFromLedOnOffPortIdentifier(string identifier) =>
        identifier.Substring(IdentifierPrefix.Length, identifier.Length - IdentifierPrefix.Length - LedRepresentsInternalButtonStateSuffix.Length);

    /// <summary>
    /// The LED state input that belongs to the LED-represents-button-state setting of a button.
    /// </summary>
    public static string GetLedOnOffPortIdentifier(string index, BlockPropertyDescriptor ledRepresentsInternalButtonState) => GetLedStateIdentifier(index);

    public static Int64PortDescriptor GenerateLedOnOffDescriptor(string index, string ledOnOffIdentifier) => GetLedStateDescriptor(index);

    public static EventOutPortDescriptor GenerateButtonShortPushDescriptor(string index, string? buttonCustomDisplayName) => GetButtonShortPushDescriptor(index, buttonCustomDisplayName);

    public static EventOutPortDescriptor GenerateButtonLongPushStartDescriptor(string index, string? buttonCustomDisplayName) => GetButtonLongPushStartDescriptor(index, buttonCustomDisplayName);

    public static EventOutPortDescriptor GenerateButtonLongPushStopDescriptor(string index, string? buttonCustomDisplayName) => GetButtonLongPushStopDescriptor(index, buttonCustomDisplayName);

    public static EventOutPortDescriptor GenerateButtonDoublePressDescriptor(string index, string? buttonCustomDisplayName) => GetButtonDoublePressDescriptor(index, buttonCustomDisplayName);

    public static EventOutPortDescriptor GenerateButtonToggleOnDescriptor(string index, string? buttonCustomDisplayName) => GetButtonToggledOnDescriptor(index, buttonCustomDisplayName);

    public static EventOutPortDescriptor GenerateButtonToggleOffDescriptor(string index, string? buttonCustomDisplayName) => GetButtonToggledOffDescriptor(index, buttonCustomDisplayName);
}
