using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model;

public static partial class GlassTouchBlock
{


    public static readonly IBlockType Type = new BlockType(
        "GlassTouchBlock",
        "GlassTouch",
        false,
        null,
        null,
        null!);

    /// <summary>
    /// Get button is pressed identifier
    /// </summary>
    /// <returns>The input port descriptor identifier that represents the button's isPressed state.</returns>
    public static string GetButtonIsPressedIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.IsPressed";

    /// <summary>
    /// Get button short push identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's short push.</returns>
    public static string GetButtonShortPushIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.ShortPush";

    /// <summary>
    /// Get button long push identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's long push.</returns>
    public static string GetButtonLongPushStartIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.LongPush.Start";

    /// <summary>
    /// Get button long push identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's long push.</returns>
    public static string GetButtonLongPushStopIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.LongPush.Stop";

    /// <summary>
    /// Get button double press identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's double press.</returns>
    public static string GetButtonDoublePressIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.DoublePress";

    /// <summary>
    /// Get button toggle identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's toggle.</returns>
    public static string GetButtonToggleOnIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.ToggleOn";

    /// <summary>
    /// Get button toggle off identifier.
    /// </summary>
    /// <returns>The event out port descriptor identifier that represents the dispatch event of the button's toggle off.</returns>
    public static string GetButtonToggleOffIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.ToggleOff";

    /// <summary>
    /// Get button toggle property identifier.
    /// </summary>
    /// <returns>The property descriptor identifier that represents the button's toggle property.</returns>
    public static string GetIsToggleButtonIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.IsToggleButton";

    /// <summary>
    /// Get LED value port identifier.
    /// </summary>
    /// <returns>The input port descriptor identifier that represents the LED's state.</returns>
    public static string GetLedStateIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.Led";

    /// <summary>
    /// Get LED Represents Internal Button State identifier.
    /// </summary>
    /// <returns>The property descriptor identifier that represents the LED's state.</returns>
    public static string GetLedRepresentsInternalButtonStateIdentifier(string buttonName) => $"GlassTouchBlock.{buttonName}.LedOnOffRepresentsInternalButtonState";

    /// <summary>
    /// Get button toggle property descriptor.
    /// </summary>
    /// <returns>The property descriptor that represents the button's toggle property.</returns>
    public static BoolBlockPropertyDescriptor GetIsToggleButtonDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // The identifier always uses buttonName and never the custom display name, so renaming a
        // button changes only the label. For example, custom name "Main" gives "Main Toggles".
        return new BoolBlockPropertyDescriptor(
            identifier: GetIsToggleButtonIdentifier(buttonName),
            displayName: $"{buttonCustomDisplayName ?? buttonName} Toggles",
            description: "Select whether the button shall be a toggle button",
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            value: false
        );
    }

    /// <summary>
    /// Get LED Represents Internal Button State property descriptor.
    /// </summary>
    /// <returns>The property descriptor that represents the LED's state.</returns>
    public static BoolBlockPropertyDescriptor GetLedRepresentsInternalButtonStateDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // The display name is the same for every button. Only the category carries the name, for
        // example "GlassTouch/Main".
        return new BoolBlockPropertyDescriptor(
            identifier: GetLedRepresentsInternalButtonStateIdentifier(buttonName),
            displayName: "LED represents button state",
            description: "Select whether the LED's state shall represent the internal button state",
            access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            value: true,
            category: $"GlassTouch/{buttonCustomDisplayName ?? buttonName}"
        );
    }


    /// <summary>
    /// The resource keys of the fixed ButtonOnOff toggle ports carry no button prefix, unlike the
    /// per-button descriptors built below.
    /// </summary>
    public static readonly EventOutPortDescriptor ButtonOnOffToggleOn = new(
        identifier: GetButtonToggleOnIdentifier("ButtonOnOff"),
        displayName: "Toggle On"
    );

    public static readonly EventOutPortDescriptor ButtonOnOffToggleOff = new(
        identifier: GetButtonToggleOffIdentifier("ButtonOnOff"),
        displayName: "Toggle Off"
    );

    /// <summary>
    /// The display name repeats the identifier and there is no resource key, so the raw identifier
    /// is shown as is.
    /// </summary>
    public static readonly EventInPortDescriptor BeepOnce = new(
        identifier: "GlassTouchBlock.BeepOnce",
        displayName: "GlassTouchBlock.BeepOnce"
    );

    /// <summary>
    /// This fixed ButtonOnOff variant uses category "Input ButtonOnOff" rather than the
    /// "GlassTouch/{name}" form built by GetLedRepresentsInternalButtonStateDescriptor.
    /// </summary>
    public static readonly BoolBlockPropertyDescriptor LedOnOffRepresentsInternalButtonState = new(
        identifier: GetLedRepresentsInternalButtonStateIdentifier("ButtonOnOff"),
        displayName: "LED represents button state",
        description: "Select whether the LED's state shall represent the internal button state",
        access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
        value: true,
        category: "Input ButtonOnOff");

    public static readonly BoolBlockPropertyDescriptor BeepOnChange = new(
        identifier: "GlassTouchBlock.BeepOnChange",
        displayName: "Beep on change",
        description: "Select whether the GlassTouch should beep on value change",
        access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
        value: false
    );

    /// <summary>
    /// Value is in milliseconds and defaults to 500. Its allowed range is attached in the static
    /// constructor.
    /// </summary>
    public static readonly Int64BlockPropertyDescriptor LongPushThreshold = new(
        identifier: "GlassTouchBlock.LongPushThreshold",
        displayName: "Long push threshold",
        description: "Long push threshold (ms)",
        access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
        value: 500L);

    /// <summary>
    /// Static field initializers run before this body, so ButtonOnOffToggleOn, ButtonOnOffToggleOff
    /// and LongPushThreshold already exist when attributes are added to them.
    /// </summary>
    static GlassTouchBlock()
    {
        // Assigned here rather than inline so the attribute calls below always follow creation.
        // Its resource key is "ButtonOnOffIsPressed", while
        // GetButtonIsPressedDescriptor("ButtonOnOff") would use "ButtonOnOff is pressed".
        ButtonOnOffIsPressed = new BoolPortDescriptor(
            identifier: GetButtonIsPressedIdentifier("ButtonOnOff"),
            displayName: "ButtonOnOff is pressed",
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active);
        // A passive Int64 input carrying the LED state. Its display name and resource key match
        // GetLedStateDescriptor("ButtonOnOff").
        LedOnOffState = new Int64PortDescriptor(
            identifier: GetLedStateIdentifier("ButtonOnOff"),
            displayName: $"Input ButtonOnOff",
            direction: PortDirection.In,
            portModes: AllowedPortModes.Passive);
        // The resume behaviour pushes the current pressed value again after a pause, so downstream
        // blocks see the state without waiting for a new press.
        ButtonOnOffIsPressed.AddAttributes(
            new PortHiddenAttribute(false),
            new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue)
        );
        ButtonOnOffToggleOn.AddAttributes(
            new PortHiddenAttribute(false)
        );
        ButtonOnOffToggleOff.AddAttributes(
            new PortHiddenAttribute(false)
        );
        LedOnOffState.AddAttributes(
            new PortHiddenAttribute(false)
        );
        // Rejects negative thresholds. The upper bound is only long.MaxValue milliseconds.
        LongPushThreshold.AddAttributes(
            new BlockPropertyValueRangeAttribute(0L, long.MaxValue)
        );
    }

    /// <summary>
    /// Get button is pressed port descriptor.
    /// </summary>
    /// <returns>The input port descriptor that represents the button's isPressed state.</returns>
    internal static BoolPortDescriptor GetButtonIsPressedDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // One string serves as both display name and resource key. For example, custom name "Main"
        // gives "Main is pressed".
        var resourceKey = $"{buttonCustomDisplayName ?? buttonName} is pressed";
        var descriptor = new BoolPortDescriptor(
            identifier: GetButtonIsPressedIdentifier(buttonName),
            displayName: resourceKey,
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(false),
            new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button short push port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's short push.</returns>
    internal static EventOutPortDescriptor GetButtonShortPushDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // The resource key follows the display name and the identifier follows buttonName. Button
        // "Button2" with no custom name gives key "Button2ShortPush" and identifier
        // "GlassTouchBlock.Button2.ShortPush".
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}ShortPush";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonShortPushIdentifier(buttonName),
            displayName: resourceKey
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(false)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button long push port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's long push.</returns>
    internal static EventOutPortDescriptor GetButtonLongPushStartDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}LongPushStart";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonLongPushStartIdentifier(buttonName),
            displayName: resourceKey
        );
        // Long push start, long push stop and double press ports are created hidden. Press, short
        // push, toggle and LED ports are created visible.
        descriptor.AddAttributes(
            new PortHiddenAttribute(true)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button long push port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's long push.</returns>
    internal static EventOutPortDescriptor GetButtonLongPushStopDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}LongPushStop";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonLongPushStopIdentifier(buttonName),
            displayName: resourceKey
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(true)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button double press port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's double press.</returns>
    internal static EventOutPortDescriptor GetButtonDoublePressDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}DoublePress";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonDoublePressIdentifier(buttonName),
            displayName: resourceKey
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(true)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button toggle on port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's toggle.</returns>
    internal static EventOutPortDescriptor GetButtonToggledOnDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // Toggle-on uses the suffix "Toggled" and toggle-off uses "ToggledOff". Keys already
        // stored under these names depend on the exact suffixes.
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}Toggled";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonToggleOnIdentifier(buttonName),
            displayName: resourceKey
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(false)
        );
        return descriptor;
    }

    /// <summary>
    /// Get button toggle port descriptor.
    /// </summary>
    /// <returns>The event out port descriptor that represents the dispatch event of the button's toggle.</returns>
    internal static EventOutPortDescriptor GetButtonToggledOffDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        var resourceKeyPart = buttonCustomDisplayName ?? buttonName;
        var resourceKey = $"{resourceKeyPart}ToggledOff";
        var descriptor = new EventOutPortDescriptor(
            identifier: GetButtonToggleOffIdentifier(buttonName),
            displayName: resourceKey
        );
        descriptor.AddAttributes(
            new PortHiddenAttribute(false)
        );
        return descriptor;
    }

    /// <summary>
    /// Get LED value port descriptor.
    /// </summary>
    /// <returns>The input port descriptor that represents the LED's state.</returns>
    internal static Int64PortDescriptor GetLedStateDescriptor(string buttonName, string? buttonCustomDisplayName = null)
    {
        // Passive input, so the LED value is read when needed rather than pushed. The display name
        // and resource key are both "Input {name}".
        var descriptor = new Int64PortDescriptor(
            identifier: GetLedStateIdentifier(buttonName),
            displayName: $"Input {buttonCustomDisplayName ?? buttonName}",
            direction: PortDirection.In,
            portModes: AllowedPortModes.Passive);

        descriptor.AddAttributes(
            new PortHiddenAttribute(false)
        );

        return descriptor;
    }

    /// <summary>
    /// Matches any identifier with the ordinal prefix "GlassTouchBlock." that contains
    /// ".IsToggleButton" anywhere, not only at the end. The Contains check is also ordinal and
    /// case-sensitive.
    /// </summary>
    internal static bool IsButtonToggleDescriptor(string descriptorIdentifier) => descriptorIdentifier.StartsWith("GlassTouchBlock.", StringComparison.Ordinal) && descriptorIdentifier.Contains(".IsToggleButton");

    internal static string GetButtonNameFromDescriptorIdentifier(string descriptorIdentifier) => descriptorIdentifier.Substring(16, descriptorIdentifier.Length - 16 - 15);

    internal static string GetButtonNameFromLsrpDescriptorIdentifier(string descriptorIdentifier) => descriptorIdentifier.Substring(16, descriptorIdentifier.Length - 16 - ".LedOnOffRepresentsInternalButtonState".Length);

    /// <summary>
    /// Get property category of a descriptor.
    /// </summary>
    internal static string? GetPropertyCategory(string buttonName, BlockPropertyDescriptor property)
    {
        // Properties in the button's own category "GlassTouch/{buttonName}" yield null. Any other
        // category loses its first 11 characters. For example, "GlassTouch/Button1/Advanced" gives
        // "Button1/Advanced". A category shorter than the prefix makes Substring throw
        // ArgumentOutOfRangeException.
        var detailCategoryStart = "GlassTouch/";
        // string.Equals here is ordinal and case-sensitive, so "glasstouch/Button1" does not count
        // as the button's own category.
        if (property.Category.Equals($"{detailCategoryStart}{buttonName}"))
        {
            // Not a detail category
            return null;
        }
        return property.Category.Substring(detailCategoryStart.Length);
    }
}
