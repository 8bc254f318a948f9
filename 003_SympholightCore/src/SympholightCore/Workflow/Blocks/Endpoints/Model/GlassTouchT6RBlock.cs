/*
 * Describes the GlassTouch T6R, which has six buttons plus a rotary jog and a play/pause button,
 * as one block type. It declares its own jog and play/pause port and property descriptors and
 * reuses GlassTouchBlock factories for the six buttons. Static field initializers run in textual
 * order before the static constructor body, so every descriptor exists when the constructor
 * attaches attributes to it. Only after that does the constructor assemble Type, which therefore
 * collects descriptors that already carry their attributes.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
    public static class GlassTouchT6RBlock
    {
        /// <summary>
        /// Assigned in the static constructor rather than inline so that it is built after the
        /// attribute calls there.
        /// </summary>
        public static readonly IBlockType Type;

        public static readonly EventOutPortDescriptor PortJogPush = new EventOutPortDescriptor(
            identifier: "be296318-4106-4d65-848a-82db16fc47ff",
            displayName: "Jog push");

        /// <summary>
        /// Active output with PushPortValue resume behaviour, added in the static constructor. It
        /// shares ranking 1 and category 1 with the other jog outputs.
        /// </summary>
        public static readonly DoublePortDescriptor PortJogPosition = new DoublePortDescriptor(
            identifier: "ae346acf-0527-4be8-9a87-0a3a76dd9b39",
            displayName: "Jog position",
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active)
        {
            SortRanking = 1,
            SortCategory = 1
        };

        public static readonly DoublePortDescriptor PortJogIncrementAbsolute = new DoublePortDescriptor(
            identifier: "aff499bb-3415-4d64-8bd8-5ad32ca5c118",
            displayName: "Jog increment absolute",
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active)
        {
            SortRanking = 1,
            SortCategory = 1
        };

        public static readonly DoublePortDescriptor PortJogIncrementRelative = new DoublePortDescriptor(
            identifier: "a75f4dc2-3538-4c12-b10c-1f107ea5f32c",
            displayName: "Jog increment relative",
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active)
        {
            SortRanking = 1,
            SortCategory = 1
        };

        /// <summary>
        /// The only input among the jog ports, and the only descriptor in sort category 2. It is
        /// marked with PortInputValuesUnqueuedAttribute in the static constructor. Type's port list
        /// does not include this descriptor.
        /// </summary>
        public static readonly DoublePortDescriptor PortJogIncrementAbsoluteOffset = new DoublePortDescriptor(
            identifier: "4359f2ff-b4b0-47f3-b869-ec7642dd657a",
            displayName: "Jog increment absolute offset",
            direction: PortDirection.In,
            portModes: AllowedPortModes.Active)
        {
            SortRanking = 1,
            SortCategory = 2
        };

#pragma warning disable 1591
        /// <summary>
        /// Uses Uuids.ButtonOnOffIsPressed as its internal UUID, the same one named for the on/off
        /// button. The play/pause events below likewise take the matching Uuids.ButtonOnOff*
        /// values. Sort ranking 2 places it after the jog outputs within category 1.
        /// </summary>
        public static readonly BoolPortDescriptor ButtonPlayPauseIsPressed = new BoolPortDescriptor(
            identifier: "230df100-6a80-439f-b37e-9c22c35cd9f2",
            displayName: "PlayPause is pressed",
            direction: PortDirection.Out,
            portModes: AllowedPortModes.Active,
            internalUuid: Uuids.ButtonOnOffIsPressed)
        {
            SortRanking = 2,
            SortCategory = 1
        };

        /// <summary>
        /// The play/pause event ports carry no direction or mode arguments. Their visibility is set
        /// in the static constructor: short push and both toggles are marked not hidden, while
        /// long-push start, long-push stop and double press are marked hidden.
        /// </summary>
        public static readonly EventOutPortDescriptor ButtonPlayPauseShortPush = new EventOutPortDescriptor(
            identifier: "d3f2d4f7-c587-4b9b-8cbf-410792387424",
            displayName: "PlayPauseShortPush",
            internalUuid: Uuids.ButtonOnOffPushShort);

        public static readonly EventOutPortDescriptor ButtonPlayPauseLongPushStart = new EventOutPortDescriptor(
            identifier: "aa69c872-08a5-476c-a623-68e3c1f5bad3",
            displayName: "PlayPauseLongPushStart",
            internalUuid: Uuids.ButtonOnOffPushLongStart);

        public static readonly EventOutPortDescriptor ButtonPlayPauseLongPushStop = new EventOutPortDescriptor(
            identifier: "aa69c872-08a5-476c-a623-68e3c1f5bad7",
            displayName: "PlayPauseLongPushStop",
            internalUuid: Uuids.ButtonOnOffPushLongStop);

        public static readonly EventOutPortDescriptor ButtonPlayPauseDoublePress = new EventOutPortDescriptor(
            identifier: "07bc9aa1-ebca-4326-92ab-b2e0ce3801a3",
            displayName: "PlayPauseDoublePress",
            internalUuid: Uuids.ButtonOnOffPushDoublePress);

        public static readonly EventOutPortDescriptor ButtonPlayPauseToggleOn = new EventOutPortDescriptor(
            identifier: "06dbb9c6-7bc2-4abd-8214-0d46e9c6ca32",
            displayName: "PlayPauseToggled",
            internalUuid: Uuids.ButtonOnOffToggleOn);

        public static readonly EventOutPortDescriptor ButtonPlayPauseToggleOff = new EventOutPortDescriptor(
            identifier: "31834173-fe6b-4dd4-843a-c95ba6f239b3",
            displayName: "PlayPauseToggledOff",
            internalUuid: Uuids.ButtonOnOffToggleOff);

        /// <summary>
        /// Defaults to true and is readable at runtime. The static constructor hides it from the
        /// property grid.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor ButtonPlayPauseIsToggleButton =
            new BoolBlockPropertyDescriptor(
                identifier: "b40ba4c6-7d3f-484f-a595-a822d5b9b12e",
                displayName: "PlayPause Toggles",
                value: true,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: "Currently unused");

        /// <summary>
        /// Design-time only and false by default. It is tied to the absolute jog increment port
        /// through dependsOnPortDescriptor.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyEnableJogIncrementOffset =
            new BoolBlockPropertyDescriptor(
                identifier: "b292fcc9-927c-4c93-a43b-4fce872ddf26",
                displayName: "Enable jog increment offset",
                value: false,
                access: WorkflowPropertyAccess.DesignTimeOnly,
                description: "Select whether the absolute jog increment gets an offset input",
                dependsOnPortDescriptor: PortJogIncrementAbsolute);

        /// <summary>
        /// The minimum (default −1000) and maximum (default 1000) are both tied to
        /// PortJogIncrementAbsolute and stay readable at runtime. No check in this class keeps min
        /// below max.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor PropertyJogIncrementMinValue =
            new DoubleBlockPropertyDescriptor(
                identifier: "573e4244-48e6-49a0-8213-317e7be453d8",
                displayName: "Jog increment min value",
                value: -1000,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: "Lowest value of the absolute jog increment",
                dependsOnPortDescriptor: PortJogIncrementAbsolute);

        public static readonly DoubleBlockPropertyDescriptor PropertyJogIncrementMaxValue =
            new DoubleBlockPropertyDescriptor(
                identifier: "871c0b34-dc79-4f1b-b9f3-bc9c3b3769c5",
                displayName: "Jog increment max value",
                value: 1000,
                access: WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                description: "Highest value of the absolute jog increment",
                dependsOnPortDescriptor: PortJogIncrementAbsolute);
#pragma warning restore 1591

        /// <summary>
        /// Each AddAttributes call here changes a shared static descriptor. Any block type that
        /// includes one of these descriptor objects sees the same attributes.
        /// </summary>
        static GlassTouchT6RBlock()
        {
            // Both the play/pause pressed state and the jog position are set to PushPortValue on
            // resume after a pause. The event ports get no resume attribute.
            ButtonPlayPauseIsPressed.AddAttributes(
                new PortHiddenAttribute(false),
                new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            ButtonPlayPauseToggleOn.AddAttributes(new PortHiddenAttribute(false));
            ButtonPlayPauseToggleOff.AddAttributes(new PortHiddenAttribute(false));
            ButtonPlayPauseShortPush.AddAttributes(new PortHiddenAttribute(false));
            ButtonPlayPauseLongPushStart.AddAttributes(new PortHiddenAttribute(true));
            ButtonPlayPauseLongPushStop.AddAttributes(new PortHiddenAttribute(true));
            ButtonPlayPauseDoublePress.AddAttributes(new PortHiddenAttribute(true));
            PortJogIncrementAbsoluteOffset.AddAttributes(new PortInputValuesUnqueuedAttribute());
            PortJogPosition.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
            ButtonPlayPauseIsToggleButton.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            // Unlike the T6, the button factories get only the number, with no label argument.
            // Ports in order: on/off pressed; six pressed; six LED inputs; play/pause pressed and
            // the four jog outputs; six each of short push, long-push start, long-push stop and
            // double press; then the toggle events, alternating on/off and play/pause (46 in
            // total).
            Type = new BlockType(
                    "d8bf2b29-0e3e-49f2-807a-6615e3b1c1fc",
                    "GlassTouch T6R (1-6, rotary)", false,
                new IPortDescriptor[] { GlassTouchBlock.ButtonOnOffIsPressed }
                .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonIsPressed(i.ToString())))
                .Concat(Enumerable.Range(1, 6).Select(i => GlassTouchBlock.LedIsOnInput(i.ToString())))
                .Concat(new IPortDescriptor[] { ButtonPlayPauseIsPressed,
                PortJogPosition,
                PortJogIncrementAbsolute,
                PortJogIncrementRelative,
                PortJogPush })
                .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonShortPush(i.ToString())))
                .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonLongPushStart(i.ToString())))
                .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonLongPushStop(i.ToString())))
                .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonDoublePress(i.ToString())))
                .Concat(new IPortDescriptor[] { GlassTouchBlock.ButtonOnOffToggleOn,
                ButtonPlayPauseToggleOn,
                GlassTouchBlock.ButtonOnOffToggleOff,
                ButtonPlayPauseToggleOff }).ToList(),
                new BlockPropertyDescriptor[] {
                    GlassTouchBlock.BeepOnChange,
                    GlassTouchBlock.LongPushThreshold,
                    GlassTouchBlock.LedOnOffRepresentsInternalButtonState,
                    ButtonPlayPauseIsToggleButton,
                    PropertyEnableJogIncrementOffset,
                    PropertyJogIncrementMinValue,
                    PropertyJogIncrementMaxValue }
                .Concat(Enumerable.Range(1, 6).SelectMany(i =>
                {
                    // Each button's toggle descriptor is hidden from the property grid and paired
                    // with its LED descriptor. Together with the seven shared properties this
                    // gives 7 + 6×2 = 19 properties.
                    var res = GlassTouchBlock.GetIsToggleButtonDescriptor(i.ToString());
                    res.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
                    return new BlockPropertyDescriptor[]
                    {
                        res,
                        GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(i.ToString())
                    };
                })).ToList());
        }
    }
}
