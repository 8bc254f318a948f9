/*
 * Declares the "HumanCentricLighting" workflow block type: its ports, its property descriptors
 * with their defaults and editor attributes, and helpers for per-index dynamic ports and
 * properties. Static field initializers build every fixed descriptor first. The static constructor
 * then hides most of them from the property grid, gathers them with ports and properties borrowed
 * from CounterBlock and AstronomicBlock, and registers them in one BlockType. The Create* helpers
 * build identifiers of the form prefix plus index, such as "OutPortDynamic3" or "MinValue3".
 * ParseIndexFromDynamicIdentifier recovers that index from such a name.
 */
using System;
using Torverex.Scripting.Compatibility;
using SympholightCore.Properties;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;


namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Static holder of this block's descriptors. Its fields are only read once the type
    /// initializer has run, so Type is complete on first use.
    /// </summary>
    public static class HumanCentricLightingBlock
    {
        /// <summary>
        /// Assigned only in the static constructor, after every attribute has been added, so the
        /// registered descriptors already carry their grid, serialization and range attributes.
        /// </summary>
        public static readonly IBlockType Type;

        #region Properties

        /// <summary>
        /// Not readonly and read on each call of CreateDynamicOutPortIdentifier, so a change alters
        /// only identifiers made afterwards; earlier ones keep the old prefix.
        /// </summary>
        public static string DynamicOutPortBaseIdentifier = "OutPortDynamic";

        /// <summary>
        /// Descriptor of the "SchedulingInterval" property.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor PropertySchedulingInterval = new DoubleBlockPropertyDescriptor(
            "SchedulingInterval",
            "Scheduling Interval",
            60,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Interval in seconds in which the navigation chart will recalculated and therefore the currently valid warm and/or cool color temperatures.");


        /// <summary>
        /// Full access and, per the static constructor, hidden from the grid, not serialized and
        /// marked for runtime-to-design-time update; the same three attributes go on
        /// EnableLivePreview and LivePreviewPlayerActive, and no other descriptor here is marked
        /// not serializable.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor PropertyPositionLivePreview = new DoubleBlockPropertyDescriptor(
            "PositionLivePreview",
            "Position in Day Diagram",
            0,
            WorkflowPropertyAccess.FullAccess,
            "");

        /// <summary>
        /// Default false. This flag is transient in the same way as PositionLivePreview: hidden,
        /// not serialized, updated from runtime back to design time.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyEnableLivePreview = new BoolBlockPropertyDescriptor(
            "EnableLivePreview",
            "Show Position in Day Diagram",
            false,
            WorkflowPropertyAccess.FullAccess,
            "Enables the line indicating the current position of time in the diagram representing the values over the day.");

        /// <summary>
        /// Default false, full access. It gets the same three transient attributes as
        /// EnableLivePreview.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyLivePreviewPlayerActive = new BoolBlockPropertyDescriptor(
            "LivePreviewPlayerActive",
            "Live Preview Player Active",
            false,
            WorkflowPropertyAccess.FullAccess,
            "Is the player for the live diagram preview active?");


        /// <summary>
        /// Default 10 with design-time write and runtime read access; hidden from the grid by the
        /// static constructor.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor PropertyLivePreviewPlayerRoundtripTime = new DoubleBlockPropertyDescriptor(
            "LivePreviewPlayerRoundtripTime",
            "Live Preview Player Roundtrip Time",
            10,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Time in seconds the virtual simulation time is running faster than the real time of the system if the player is active.");

        /// <summary>
        /// Default 0.2, with the same access and grid visibility as the roundtrip time above.
        /// </summary>
        public static readonly DoubleBlockPropertyDescriptor PropertyLivePreviewExecutionIntervalTime = new DoubleBlockPropertyDescriptor(
            "LivePreviewExecutionIntervalTime",
            "Live Preview Execution Interval Time",
            0.2,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Interval time in seconds in which the simulation time of the live preview is being updated.");


        /// <summary>
        /// Default false, so unless changed the start time is not treated as falling on the
        /// following day.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyIsDaytimeLoop = new BoolBlockPropertyDescriptor(
            "IsDaytimeLoop",
            "Behavior for start and end time crossing date boundary",
            false,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "If true, the start time is the following day compared to the end time.");


        /// <summary>
        /// The default is built once, when the type initializes, from DateTime.Now's date at
        /// 20:00:00. A process that starts on one day keeps that date in the default afterwards.
        /// </summary>
        public static readonly DateTimeBlockPropertyDescriptor PropertyPreviewEndTime = new DateTimeBlockPropertyDescriptor(
            "PreviewEndTime",
            "Preview Day Duration - End Time",
            new DateTime(DateTime.Now.Year,DateTime.Now.Month,DateTime.Now.Day,20,0,0),  
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "End Time used for the daytime preview in hours and minutes while the system is playing through it using the Player.");

        /// <summary>
        /// Built once at type initialization from the same-day date at 08:00:00, giving with the
        /// end default a 12-hour preview span.
        /// </summary>
        public static readonly DateTimeBlockPropertyDescriptor PropertyPreviewStartTime = new DateTimeBlockPropertyDescriptor(
            "PreviewStartTime",
            "Preview Day Duration - Start Time",
            new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 8, 0, 0),
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Start Time used for the daytime preview in hours and minutes while the system is playing through it using the Player.");


        /// <summary>
        /// The four Show*InDiagram flags default to true, are design-time only and are hidden from
        /// the grid.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyShowTwilightAmValueInDiagram = new BoolBlockPropertyDescriptor(
            "ShowTwilightAmValueInDiagram",
            "Show twilight am value (astronomic)",
            true, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly BoolBlockPropertyDescriptor PropertyShowSunriseValueInDiagram = new BoolBlockPropertyDescriptor(
            "ShowSunriseValueInDiagram",
            "Show sunrise value (astronomic)",
            true, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly BoolBlockPropertyDescriptor PropertyShowSunsetValueInDiagram = new BoolBlockPropertyDescriptor(
            "ShowSunsetValueInDiagram",
            "Show sunset value (astronomic)",
            true, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly BoolBlockPropertyDescriptor PropertyShowTwilightPmValueInDiagram = new BoolBlockPropertyDescriptor(
            "ShowTwilightPmValueInDiagram",
            "Show twilight pm value (astronomic)",
            true, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");


        /// <summary>
        /// The four offsets are Int64, default 0, design-time only and hidden. The value carries no
        /// unit, so readers must agree on one.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyTwilightAmOffset = new Int64BlockPropertyDescriptor(
            "TwilightAmOffset",
            "Twilight am offset",
            0, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly Int64BlockPropertyDescriptor PropertySunriseOffset = new Int64BlockPropertyDescriptor(
            "SunriseOffset",
            "Sunrise offset",
            0, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        /// <summary>
        /// The identifier is "SunsetAmOffset", not "SunsetOffset", and any lookup by name must use
        /// that stored string.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertySunsetOffset = new Int64BlockPropertyDescriptor(
            "SunsetAmOffset",
            "Sunset offset",
            0, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly Int64BlockPropertyDescriptor PropertyTwilightPmOffset = new Int64BlockPropertyDescriptor(
            "TwilightPmOffset",
            "Twilight pm offset",
            0, //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");


        /// <summary>
        /// Event input port. It is listed in Type's ports together with PreviewModeOff.
        /// </summary>
        public static readonly EventInPortDescriptor PreviewModeOn = new EventInPortDescriptor(
            "PreviewModeOn",
            "Preview Mode On");

        public static readonly EventInPortDescriptor PreviewModeOff = new EventInPortDescriptor(
            "PreviewModeOff",
            "Preview Mode Off");


        /// <summary>
        /// Defaults 2700 and 6500 give the color-temperature range; both are Int64 like the
        /// ColorTemperature output, and both are hidden from the grid.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyMinColorTemperature = new Int64BlockPropertyDescriptor(
            "MinColorTemperature",
            "Min Color Temperature",
            2700,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Minimum warm(r) color temperature in short arc");

        public static readonly Int64BlockPropertyDescriptor PropertyMaxColorTemperature = new Int64BlockPropertyDescriptor(
            "MaxColorTemperature",
            "Max Color Temperature",
            6500,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "Minimum warm(r) color temperature in short arc");

        /// <summary>
        /// Int64 output, unlike the Double Intensity output and the Double outputs made by
        /// CreateDynamicOutputPortDescriptor.
        /// </summary>
        public static readonly Int64PortDescriptor ColorTemperature = new Int64PortDescriptor(
            "ColorTemperature",
            "Color Temperature",
            PortDirection.Out
        );

        public static readonly DoubleBlockPropertyDescriptor PropertyMinIntensity = new DoubleBlockPropertyDescriptor(
            "MinIntensity",
            "Min Intensity",
            0,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "");

        public static readonly DoubleBlockPropertyDescriptor PropertyMaxIntensity = new DoubleBlockPropertyDescriptor(
            "MaxIntensity",
            "Max Intensity",
            100,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "");

        /// <summary>
        /// Double output; its configured range defaults to 0 through 100 via MinIntensity and
        /// MaxIntensity.
        /// </summary>
        public static readonly DoublePortDescriptor Intensity = new DoublePortDescriptor(
            "Intensity",
            "Intensity",
            PortDirection.Out
        );



        /// <summary>
        /// The default is a zero-length array, not null, so an unset curve has no entries. The
        /// property is readable at runtime but hidden from the grid.
        /// </summary>
        public static readonly TimeValuePairArrayBlockPropertyDescriptor PropertyColorTemperatureValues = new TimeValuePairArrayBlockPropertyDescriptor(
            "ColorTemperatureValues",
            "",
            new TimeValuePair[0], //DesignTimeRuntimeReadable
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "");

        public static readonly TimeValuePairArrayBlockPropertyDescriptor PropertyIntensityValues = new TimeValuePairArrayBlockPropertyDescriptor(
            "IntensityValues",
            "",
            new TimeValuePair[0], //DesignTimeRuntimeReadable
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            "");



        /// <summary>
        /// Design-time only and hidden. The default color is fixed by the constructor arguments.
        /// </summary>
        public static readonly ProPhotoColorBlockPropertyDescriptor PropertyColorTemperatureLineColor = new ProPhotoColorBlockPropertyDescriptor(
            "ColorTemperatureLineColor",
            "",
            new ProPhotoColor(186,0,0), //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        public static readonly ProPhotoColorBlockPropertyDescriptor PropertyIntensityLineColor = new ProPhotoColorBlockPropertyDescriptor(
            "IntensityLineColor",
            "",
            new ProPhotoColor(68, 144, 81), //DesignTimeOnly
            WorkflowPropertyAccess.DesignTimeOnly,
            "");

        #endregion

        /// <summary>
        /// Runs after all static field initializers above, as C# orders them, so every descriptor
        /// referenced here already exists when AddAttributes is called on it.
        /// </summary>
        static HumanCentricLightingBlock()
        {
            // Limits the scheduling interval to 0.1 through 86400 seconds (24.0 × 3600.0), a tenth
            // of a second up to one day.
            PropertySchedulingInterval.AddAttributes(new BlockPropertyValueRangeAttribute(0.1, 24.0*3600.0));

            // The live-preview fields describe transient viewer state, so they are hidden,
            // excluded from serialization and pushed from runtime back to design time.
            PropertyEnableLivePreview.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyEnableLivePreview.AddAttributes(new BlockPropertyPropertyNotSerializableAttribute());
            PropertyEnableLivePreview.AddAttributes(new BlockPropertyRuntimeToDesignTimeUpdateAttribute());
            PropertyPositionLivePreview.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyPositionLivePreview.AddAttributes(new BlockPropertyPropertyNotSerializableAttribute());
            PropertyPositionLivePreview.AddAttributes(new BlockPropertyRuntimeToDesignTimeUpdateAttribute());
            
            // From here on only visibility changes. Apart from the three transient properties,
            // nearly every own descriptor gets exactly one hidden-grid attribute. The exception is
            // SchedulingInterval, which keeps grid visibility and gains only a value range.
            PropertyShowTwilightAmValueInDiagram.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyShowSunriseValueInDiagram.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyShowSunsetValueInDiagram.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyShowTwilightPmValueInDiagram.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            PropertyTwilightAmOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertySunriseOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertySunsetOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTwilightPmOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            PropertyMinColorTemperature.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyMaxColorTemperature.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyColorTemperatureLineColor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyColorTemperatureValues.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            PropertyMinIntensity.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyMaxIntensity.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyIntensityLineColor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyIntensityValues.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            PropertyLivePreviewPlayerRoundtripTime.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLivePreviewExecutionIntervalTime.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyIsDaytimeLoop.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            PropertyLivePreviewPlayerActive.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLivePreviewPlayerActive.AddAttributes(new BlockPropertyPropertyNotSerializableAttribute());
            PropertyLivePreviewPlayerActive.AddAttributes(new BlockPropertyRuntimeToDesignTimeUpdateAttribute());

            PropertyPreviewStartTime.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyPreviewEndTime.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));

            // Six fixed ports. The increment and reset events are the descriptor objects declared
            // by CounterBlock, reused rather than copied. Dynamic outputs are not part of this
            // list.
            var ports = new IPortDescriptor[]
            {
                CounterBlock.IncrementEvent,
                CounterBlock.ResetEvent,
                ColorTemperature,
                Intensity,
                PreviewModeOn,
                PreviewModeOff
            };
            // Own descriptors first, then AstronomicBlock's location and time-zone descriptors,
            // reused by reference, so this block carries the same property identifiers as that
            // block.
            var properties = new BlockPropertyDescriptor[]
            {
                PropertySchedulingInterval,

                PropertyEnableLivePreview,
                PropertyPositionLivePreview,

                PropertyShowTwilightAmValueInDiagram,
                PropertyShowSunriseValueInDiagram,
                PropertyShowSunsetValueInDiagram,
                PropertyShowTwilightPmValueInDiagram,

                PropertyTwilightAmOffset,
                PropertySunriseOffset,
                PropertySunsetOffset,
                PropertyTwilightPmOffset,

                PropertyMinColorTemperature,
                PropertyMaxColorTemperature,
                PropertyColorTemperatureLineColor,
                PropertyColorTemperatureValues,

                PropertyMinIntensity,
                PropertyMaxIntensity,
                PropertyIntensityLineColor,
                PropertyIntensityValues,

                PropertyLivePreviewPlayerRoundtripTime,
                PropertyLivePreviewExecutionIntervalTime,
                PropertyIsDaytimeLoop,

                PropertyLivePreviewPlayerActive,
                PropertyPreviewStartTime,
                PropertyPreviewEndTime,

                AstronomicBlock.PropertyLocationLongitudeMinutes,
                AstronomicBlock.PropertyLocationLatitudeMinutes,
                AstronomicBlock.PropertyLocationLongitudeDegrees,
                AstronomicBlock.PropertyLocationLatitudeDegrees,
                AstronomicBlock.PropertyTwilight,
                AstronomicBlock.PropertyTimeZoneStandardName,
                AstronomicBlock.PropertyTimeZoneDisplayName,
                AstronomicBlock.PropertyTimeZoneDaylightName,
                AstronomicBlock.PropertyLocationName,
                AstronomicBlock.PropertyLocationCountry,

                AstronomicBlock.PropertyLocationLatitudeSign,
                AstronomicBlock.PropertyLocationLongitudeSign,
            };

            // The false argument and the resource name are passed through as they stand. The port
            // and property arrays fixed above are everything this code registers with the type.
            Type = new BlockType(
                "HumanCentricLighting",
                Resources.HumanCentricLighting_Name,
                false,
                ports,
                properties);
        }

        /// <summary>
        /// For example, index 3 gives "OutPortDynamic3" under the default prefix. No separator is
        /// inserted, so ParseIndexFromDynamicIdentifier reads it back through its trailing-digit
        /// branch.
        /// </summary>
        public static string CreateDynamicOutPortIdentifier(int index)
        {
            return string.Format("{0}{1}", DynamicOutPortBaseIdentifier, index);
        }
        
        /// <summary>
        /// Index 3 gives "MinValue3"; the Max, LineColor and Values helpers follow the same pattern
        /// with their own prefixes.
        /// </summary>
        public static string CreateDynamicMinValueIdentifier(int index)
        {
            return string.Format("MinValue{0}", index);
        }

        public static string CreateDynamicMaxValueIdentifier(int index)
        {
            return string.Format("MaxValue{0}", index);
        }

        public static string CreateDynamicLineColorIdentifier(int index)
        {
            return string.Format("LineColor{0}", index);
        }

        public static string CreateDynamicValuesIdentifier(int index)
        {
            return string.Format("Values{0}", index);
        }

        /// <summary>
        /// Builds a Double output named by CreateDynamicOutPortIdentifier. A negative index yields
        /// for example "OutPortDynamic-1", which the parser reads back as 1 because '-' is not a
        /// digit; round trips hold only for indexes of zero or more.
        /// </summary>
        public static DoublePortDescriptor CreateDynamicOutputPortDescriptor(int index, string displayName)
        {
            return new DoublePortDescriptor(CreateDynamicOutPortIdentifier(index), displayName, PortDirection.Out);
        }

        /// <summary>
        /// Each call returns a new descriptor, so the added attribute affects only this instance.
        /// The access level and empty description come from CreateDoubleBlockPropertyDescriptor.
        /// </summary>
        public static DoubleBlockPropertyDescriptor CreateDynamicPortMinValuePropertyDescriptor(int index,
         string displayName, double initialValue)
        {
            DoubleBlockPropertyDescriptor descriptor = CreateDoubleBlockPropertyDescriptor(CreateDynamicMinValueIdentifier(index), displayName, initialValue);

            descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));    

            return descriptor;
        }

        public static DoubleBlockPropertyDescriptor CreateDynamicPortMaxValuePropertyDescriptor(int index,
         string displayName,  double initialValue)
        {
            DoubleBlockPropertyDescriptor descriptor = CreateDoubleBlockPropertyDescriptor(CreateDynamicMaxValueIdentifier(index), displayName, initialValue);
            
            descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));    

            return descriptor;
        }

        /// <summary>
        /// Unlike the Min, Max and Values helpers, this one uses design-time-only access, matching
        /// the fixed line-color properties.
        /// </summary>
        public static ProPhotoColorBlockPropertyDescriptor CreateDynamicLineColorPropertyDescriptor(int index,
         string displayName, ProPhotoColor initialValue)
        {
            var descriptor = new ProPhotoColorBlockPropertyDescriptor
            (
                CreateDynamicLineColorIdentifier(index),
                displayName,
                initialValue,
                WorkflowPropertyAccess.DesignTimeOnly,
                ""
            );    

            descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));    

            return descriptor;
        }

        /// <summary>
        /// Uses runtime-readable access like the fixed value curves. The initial array is passed
        /// directly to the descriptor constructor.
        /// </summary>
        public static TimeValuePairArrayBlockPropertyDescriptor CreateDynamicValuesPropertyDescriptor(int index,
         string displayName, TimeValuePair[] initialValue)
        {
            var descriptor = new TimeValuePairArrayBlockPropertyDescriptor
            (
                CreateDynamicValuesIdentifier(index),
                 displayName,
                initialValue,
                 WorkflowPropertyAccess.DesignTimeRuntimeReadable, "");

            descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));    

            return descriptor;
        }

        /// <summary>
        /// Returns the integer after the last underscore, or, when there is no underscore, the
        /// trailing digits (as in "Values12"), or -1 when it cannot be read. For
        /// example, "Values_12" gives 12 and "Out_-3" gives -3, because int.TryParse accepts a
        /// leading sign. A suffix of "-1" is indistinguishable from a failure. A null identifier
        /// throws before any check.
        /// </summary>
        public static int ParseIndexFromDynamicIdentifier(string identifier)
        {
            // Stays -1 on every path that returns early, so those paths report failure.
            int index = -1;
            // Ordinal search, so the result does not depend on culture. For names made by this
            // class's own helpers, which contain no underscore, the result is -1.
            int indexStartPos = identifier.LastIndexOf("_", StringComparison.Ordinal);
            if (indexStartPos < 0)
            {
                // Walks left over trailing digits. For "MinValue12" (length 10) it stops at 8, the
                // first digit; for "12" it stops at 0.
                indexStartPos = identifier.Length;
                while (indexStartPos > 0 && char.IsDigit(identifier[indexStartPos - 1])) indexStartPos--;
                // Steps one left so the shared increment below lands back on the first digit, just
                // as it moves past the underscore in the other branch.
                indexStartPos--;
            }
            // "Values_12": 6 becomes 7, the '1'. "MinValue12": 7 becomes 8, the '1'. "Values": 5
            // becomes 6, equal to the length, so -1 follows.
            indexStartPos++;
            // Without an underscore the start is the first trailing digit. A start of 0 means
            // there is no name before the digits. A start equal to the length means nothing
            // follows the underscore or there are no trailing digits. These cases return -1.
            if (indexStartPos <= 0 || indexStartPos >= identifier.Length) return index;

            // Everything after the start: after an underscore this may hold non-digits or a sign;
            // without one it holds only the trailing digits.
            string indexString = identifier.Substring(indexStartPos);
            // TryParse writes 0 to index on failure, so -1 is set again. A digit run too large for
            // int, such as "Values99999999999", also fails and gives -1.
            if (!int.TryParse(indexString, out index)) index = -1;
            return index;
        }

        /// <summary>
        /// Shared by the Min and Max helpers. Every descriptor it makes gets design-time write,
        /// runtime read access and an empty description.
        /// </summary>
        private static DoubleBlockPropertyDescriptor CreateDoubleBlockPropertyDescriptor(string identifier, string displayName, double initialValue)
        {
            return new DoubleBlockPropertyDescriptor(identifier, displayName, initialValue, 
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "");
        }
    }
}
