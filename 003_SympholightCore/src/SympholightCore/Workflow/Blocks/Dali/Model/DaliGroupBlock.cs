/*
 * Defines the static description of a DALI group workflow block: its configurable properties, its
 * seven inputs that can come either from a port or from a property, sixteen event inputs, one
 * event output and six value outputs. The static constructor creates every descriptor, then builds
 * the port and property arrays from the fields that now hold them, then tags descriptors with
 * range, visibility, serialization and queuing attributes. Last, it hands the arrays and the input
 * list to a BlockType stored in Type, which describes the block to the workflow model. Two shared
 * regular expressions are exposed alongside for classifying text as a number or a name.
 */
using System.Text.RegularExpressions;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public static partial class DaliGroupBlock
    {
        /// <summary>
        /// Matches an unsigned decimal with an optional fraction, where the separator may be a dot
        /// or a comma: "12", "1.5", "3,25" and ",5" match, while "1.", "-1", "1e3" and "" do not,
        /// because at least one digit must follow the separator or stand alone.
        /// </summary>
        public static readonly System.Text.RegularExpressions.Regex ConstRegex = new System.Text.RegularExpressions.Regex("^([0-9]*[.,])?[0-9]+$");
        /// <summary>
        /// Matches an identifier made of letters, digits and underscores that does not start with a
        /// digit: "scene_1" and "_x" match, "1scene" and "a-b" do not.
        /// </summary>
        public static readonly System.Text.RegularExpressions.Regex VariableRegex = new System.Text.RegularExpressions.Regex("^[a-zA-Z_][a-zA-Z0-9_]*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// The four reference ballast fields are hidden from the property grid and marked not
        /// serializable further down, so they carry values readable at runtime without appearing in
        /// the editor.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.EnumBlockPropertyDescriptor<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastColorType> RefBallastColorType;
        public static readonly SympholightCore.Workflow.Model.Descriptors.EnumBlockPropertyDescriptor<Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model.DaliBallastDimmingCurveType> RefBallastDimmingCurve;
        public static readonly SympholightCore.Workflow.Model.Descriptors.Int64BlockPropertyDescriptor RefBallastTemperatureMin;
        public static readonly SympholightCore.Workflow.Model.Descriptors.Int64BlockPropertyDescriptor RefBallastTemperatureMax;
        /// <summary>
        /// Defaults to true, so unless a designer clears it, DAPC commands are limited to luminance
        /// changes.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.BoolBlockPropertyDescriptor SendDapcOnlyOnLuminanceChanges;
        public static readonly SympholightCore.Workflow.Model.Descriptors.SerializableBlockPropertyDescriptor<DaliDevice> ReferenceBallast;
        public static readonly SympholightCore.Workflow.Model.Descriptors.StringBlockPropertyDescriptor ToggleSceneList;
        public static readonly SympholightCore.Workflow.Model.Descriptors.SerializableBlockPropertyDescriptor<DaliSceneSetupList> DaliSceneSetups;

        /// <summary>
        /// Each of these inputs pairs a passive input port with a property of the same name, so a
        /// value can be either wired in or set at design time.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor ArcValueIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor HueValueIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor SaturationValueIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor ColorTemperatureIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor SceneNumberIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor FadeTimeValueIn;
        public static readonly SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor FadeRateValueIn;

        /// <summary>
        /// The sixteen event inputs are internal, so only code in this assembly can refer to them
        /// directly, yet they are still registered as ports of the block type.
        /// </summary>
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn1;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn2;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn3;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn4;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn5;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn6;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn7;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn8;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn9;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn10;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn11;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn12;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn13;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn14;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn15;
        internal static readonly SympholightCore.Workflow.Model.Descriptors.EventInPortDescriptor EventIn16;

        /// <summary>
        /// The one event output of the block, placed in the port list right after the sixteen event
        /// inputs.
        /// </summary>
        public static readonly SympholightCore.Workflow.Model.Descriptors.EventOutPortDescriptor AllBallastsReady;

        public static readonly SympholightCore.Workflow.Model.IBlockType Type;

        /// <summary>
        /// Runs once, before the first use of any static member of the class, and assigns every
        /// readonly field. Descriptors must be created before the arrays below are built, because
        /// each array copies the field values it sees at that moment; a field assigned later would
        /// enter the array as null.
        /// </summary>
        static DaliGroupBlock()
        {
            RefBallastColorType = new EnumBlockPropertyDescriptor<DaliBallastColorType>("RefBallastColorType", "Reference ballast color type", default(DaliBallastColorType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>());
            RefBallastDimmingCurve = new EnumBlockPropertyDescriptor<DaliBallastDimmingCurveType>("RefBallastDimmingCurve", "Reference ballast dimming curve", default(DaliBallastDimmingCurveType), WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>());
            // The defaults 2000 and 20000 equal the bounds put on ColorTemperatureIn below, so the
            // reference range matches the accepted color temperature range.
            RefBallastTemperatureMin = new Int64BlockPropertyDescriptor("RefBallastTemperatureMin", "Reference ballast minimum temperature", 2000L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>());
            RefBallastTemperatureMax = new Int64BlockPropertyDescriptor("RefBallastTemperatureMax", "Reference ballast maximum temperature", 20000L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>());
            SendDapcOnlyOnLuminanceChanges = new BoolBlockPropertyDescriptor("SendDapcOnlyOnLuminanceChanges", "Send DAPC only on luminance changes", true, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Sends DAPC commands only when the luminance changes.", null, System.Array.Empty<IBlockDataType>());

            // The six output ports are created before the port array at the end of the
            // constructor, which lists all of them. Each is an Out port in Active mode, unlike the
            // Passive input ports.
            TargetArcValueOut = new DoublePortDescriptor("TargetArcValue", "Target arc value", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            TargetHueValueOut = new DoublePortDescriptor("TargetHueValue", "Target hue", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            TargetSaturationValueOut = new DoublePortDescriptor("TargetSaturationValue", "Target saturation", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            TargetColorTemperatureOut = new Int64PortDescriptor("TargetColorTemperature", "Target color temperature", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            SceneNumberOut = new Int64PortDescriptor("SceneNumberOut", "Current scene", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            StateTextOut = new StringPortDescriptor("StateText", "State text", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);

            // The default is a DaliDevice built from Guid.Empty and the name "None".
            ReferenceBallast = new SerializableBlockPropertyDescriptor<DaliDevice>("ReferenceBallast", "Reference ballast", new DaliDevice(System.Guid.Empty, "None"), WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Ballast whose properties are used for the group.", null, System.Array.Empty<IBlockDataType>());
            // Stored as a plain string with an empty default.
            ToggleSceneList = new StringBlockPropertyDescriptor("ToggleSceneList", "Toggle scene list", "", WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Scenes used when toggling.", null, System.Array.Empty<IBlockDataType>());
            // Defaults to DaliSceneSetupList.Empty and is hidden from the property grid below, but
            // it carries no not-serializable attribute, so unlike the reference ballast fields it
            // stays serializable.
            DaliSceneSetups = new SerializableBlockPropertyDescriptor<DaliSceneSetupList>("DaliSceneSetups", "DALI scene setups", DaliSceneSetupList.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Scene setups.", null, System.Array.Empty<IBlockDataType>());

            // The third argument, InterchangeableInputType.Port, selects the port variant of the
            // pair; the property variant carries the design-time default of 0.
            ArcValueIn = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("ArcValue", "Arc value", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new DoubleBlockPropertyDescriptor("ArcValue", "Arc value", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Arc value in percent.", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            HueValueIn = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("HueValue", "Hue", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new DoubleBlockPropertyDescriptor("HueValue", "Hue", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Hue in degrees.", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            SaturationValueIn = new InterchangeableInputDescriptor(
                new DoublePortDescriptor("SaturationValue", "Saturation", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new DoubleBlockPropertyDescriptor("SaturationValue", "Saturation", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Saturation in percent.", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            ColorTemperatureIn = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("ColorTemperature", "Color temperature", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new Int64BlockPropertyDescriptor("ColorTemperature", "Color temperature", 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Color temperature in Kelvin.", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            SceneNumberIn = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("SceneNumber", "Scene number", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new Int64BlockPropertyDescriptor("SceneNumber", "Scene number", 0L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            // Here the two variants differ in type: the port takes an Int64 while the property is
            // the enum DaliFadeTime, defaulting to DaliFadeTime.FadeTime0.
            FadeTimeValueIn = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("FadeTime", "Fade time", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new EnumBlockPropertyDescriptor<DaliFadeTime>("FadeTime", "Fade time", DaliFadeTime.FadeTime0, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);
            // As with fade time, an Int64 port is paired with an enum property, here DaliFadeRate
            // with its default value.
            FadeRateValueIn = new InterchangeableInputDescriptor(
                new Int64PortDescriptor("FadeRate", "Fade rate", PortDirection.In, AllowedPortModes.Passive, null, 1, 1),
                new EnumBlockPropertyDescriptor<DaliFadeRate>("FadeRate", "Fade rate", default(DaliFadeRate), WorkflowPropertyAccess.DesignTimeRuntimeReadable, "", null, System.Array.Empty<IBlockDataType>()),
                InterchangeableInputType.Port);

            // The display names of the first four event inputs are "EventIn1" to "EventIn4", while
            // the rest use the spaced form "Event in N".
            EventIn1 = new EventInPortDescriptor("EventIn1", "EventIn1", null);
            EventIn2 = new EventInPortDescriptor("EventIn2", "EventIn2", null);
            EventIn3 = new EventInPortDescriptor("EventIn3", "EventIn3", null);
            EventIn4 = new EventInPortDescriptor("EventIn4", "EventIn4", null);
            EventIn5 = new EventInPortDescriptor("EventIn5", "Event in 5", null);
            EventIn6 = new EventInPortDescriptor("EventIn6", "Event in 6", null);
            EventIn7 = new EventInPortDescriptor("EventIn7", "Event in 7", null);
            EventIn8 = new EventInPortDescriptor("EventIn8", "Event in 8", null);
            EventIn9 = new EventInPortDescriptor("EventIn9", "Event in 9", null);
            EventIn10 = new EventInPortDescriptor("EventIn10", "Event in 10", null);
            EventIn11 = new EventInPortDescriptor("EventIn11", "Event in 11", null);
            EventIn12 = new EventInPortDescriptor("EventIn12", "Event in 12", null);
            EventIn13 = new EventInPortDescriptor("EventIn13", "Event in 13", null);
            EventIn14 = new EventInPortDescriptor("EventIn14", "Event in 14", null);
            EventIn15 = new EventInPortDescriptor("EventIn15", "Event in 15", null);
            EventIn16 = new EventInPortDescriptor("EventIn16", "Event in 16", null);
            AllBallastsReady = new EventOutPortDescriptor("AllBallastsReady", "All ballasts ready", null);

            // Holds 23 ports: the 16 event inputs, the event output and the six value outputs. The
            // ports of the interchangeable inputs are not listed here; they reach the block type
            // through the inputs array.
            IPortDescriptor[] ports = new IPortDescriptor[]
            {
                EventIn1, EventIn2, EventIn3, EventIn4, EventIn5, EventIn6, EventIn7, EventIn8,
                EventIn9, EventIn10, EventIn11, EventIn12, EventIn13, EventIn14, EventIn15, EventIn16,
                AllBallastsReady, SceneNumberOut, TargetArcValueOut, TargetHueValueOut,
                TargetSaturationValueOut, TargetColorTemperatureOut, StateTextOut
            };
            // Holds eight properties: the reference ballast and its four derived values, the
            // toggle scene list, the scene setups and the DAPC flag. The properties of the
            // interchangeable inputs go through the inputs array instead.
            BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
            {
                ReferenceBallast, RefBallastColorType, RefBallastDimmingCurve, RefBallastTemperatureMin,
                RefBallastTemperatureMax, ToggleSceneList, DaliSceneSetups, SendDapcOnlyOnLuminanceChanges
            };

            // Hidden from the property grid only; the property stays in the properties array.
            DaliSceneSetups.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });

            // Value ranges go on the property variant of each input, while the port variant gets
            // PortInputValuesUnqueuedAttribute. Arc value and saturation are limited to 0..100 and
            // hue to 0..360.
            ArcValueIn.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0d, 100d) });
            ArcValueIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            HueValueIn.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0d, 360d) });
            HueValueIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            SaturationValueIn.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0d, 100d) });
            SaturationValueIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            // The range is given as long values for this Int64 input, whereas the double inputs
            // above use double bounds.
            ColorTemperatureIn.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(2000L, 20000L) });
            ColorTemperatureIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            // The range 0..15 allows sixteen scene numbers.
            SceneNumberIn.PropertyDescriptor.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyValueRangeAttribute(0L, 15L) });
            SceneNumberIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            // The fade time and fade rate properties get no range attribute; their enum property
            // type sets the choices, so only their ports receive the unqueued attribute.
            FadeTimeValueIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            FadeRateValueIn.PortDescriptor.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            // Five of the six output ports receive the same unqueued attribute; StateTextOut
            // receives none.
            SceneNumberOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            TargetArcValueOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            TargetHueValueOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            TargetSaturationValueOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });
            TargetColorTemperatureOut.AddAttributes(new IPortAttribute[] { new PortInputValuesUnqueuedAttribute() });

            // Each reference ballast property gets two attributes in separate calls: one hides it
            // from the property grid and one marks it not serializable.
            RefBallastColorType.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });
            RefBallastColorType.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyNotSerializableAttribute() });
            RefBallastDimmingCurve.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });
            RefBallastDimmingCurve.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyNotSerializableAttribute() });
            RefBallastTemperatureMin.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });
            RefBallastTemperatureMin.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyNotSerializableAttribute() });
            RefBallastTemperatureMax.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyGridVisibleAttribute(false) });
            RefBallastTemperatureMax.AddAttributes(new BlockPropertyAttribute[] { new BlockPropertyPropertyNotSerializableAttribute() });

            // Lists the seven port-or-property inputs in the order arc, hue, saturation, color
            // temperature, scene, fade time, fade rate.
            InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[]
            {
                ArcValueIn, HueValueIn, SaturationValueIn, ColorTemperatureIn, SceneNumberIn, FadeTimeValueIn, FadeRateValueIn
            };

            // Built last, from the three arrays prepared above, under the identifier "DaliGroup"
            // with the display name "DALI group".
            Type = new BlockType("DaliGroup", "DALI group", false, ports, properties, inputs);
        }
    }
}
