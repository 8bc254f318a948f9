using Torverex.Contracts.Internal.Astronomy;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// This class holds the property descriptors shared by the astronomic block. Each descriptor
    /// sets the default value, the access level and the text keys for one setting.
    /// </summary>
    public static class AstronomicBlock
    {
        /// <summary>
        /// The enable input that the astronomic blocks share with the time trigger.
        /// </summary>
        public static readonly IPortDescriptor Panel2 = CommonDescriptors.EnablePort;

        /// <summary>
        /// The event defaults to sunset, and the twilight kind below defaults to nautical.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<AstronomicEvent> PropertyAstronomicEvent =
            new EnumBlockPropertyDescriptor<AstronomicEvent>(
                ///$$ PropertyAstronomicEvent_Name, Name
                nameof(PropertyAstronomicEvent),
                ///$$ PropertyAstronomicEvent_DisplayName, Astronomic Event
                nameof(PropertyAstronomicEvent),
                AstronomicEvent.Sunset,
                WorkflowPropertyAccess.FullAccess,
                ///$$ PropertyAstronomicEvent_Description, The event to find.
                nameof(PropertyAstronomicEvent));

        /// <summary>
        /// The name is a string literal rather than nameof, so renaming this field leaves the name
        /// unchanged. The descriptors that use nameof change their name string whenever their field
        /// is renamed.
        /// </summary>
        public static readonly EnumBlockPropertyDescriptor<Twilight> PropertyTwilight =
            new EnumBlockPropertyDescriptor<Twilight>(
                ///$$ PropertyTwilight_Name, Name
                "Twilight",
                ///$$ PropertyTwilight_DisplayName, Twilight
                "Twilight",
                Twilight.NauticalTwilight,
                WorkflowPropertyAccess.FullAccess,
                ///$$ PropertyTwilight_Description, The twilight at which to base the event. Civil is lighter, Nautical is middle grayness and Astronomic is darker.
                nameof(PropertyTwilight));

        public static readonly StringBlockPropertyDescriptor PropertyLocationName =
            new StringBlockPropertyDescriptor(
                nameof(PropertyLocationName),
                ///$$ PropertyLocationName_DisplayName, Location Name
                "Location Name",
                "",
                WorkflowPropertyAccess.FullAccess,
                ///$$ PropertyLocationName_Description, The location's name, preferably the city, town, or village name.
                nameof(PropertyLocationName));

        public static readonly StringBlockPropertyDescriptor PropertyLocationCountry =
            new StringBlockPropertyDescriptor(
                nameof(PropertyLocationCountry),
                ///$$PropertyLocationCountry_DisplayName, Location Country
                "Location Country",
                "",
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationCountry_Description, The country's name.
                nameof(PropertyLocationCountry));

        /// <summary>
        /// With the minutes default below, the default latitude is 52°27′, which is 52 + 27/60 =
        /// 52.45 degrees. Whether it lies north or south comes from PropertyLocationLatitudeSign.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyLocationLatitudeDegrees =
            new Int64BlockPropertyDescriptor(
                ///$$PropertyLocationLatitudeDegrees_Name, Latitude Degrees
                nameof(PropertyLocationLatitudeDegrees),
                ///$$PropertyLocationLatitudeDegrees_DisplayName, Latitude (Degrees)
                "Latitude (Degrees)",
                52,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLatitudeDegrees_Description, The north-south coordinate down to whole degrees, where 0 is the equator.
                nameof(PropertyLocationLatitudeDegrees));

        /// <summary>
        /// Only whole minutes are stored, because the descriptor holds an Int64. A fractional
        /// minute such as 59.9 has to be entered as its whole part.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyLocationLatitudeMinutes =
            new Int64BlockPropertyDescriptor(
                ///$$PropertyLocationLatitudeMinutes_Name, Latitude Minutes
                nameof(PropertyLocationLatitudeMinutes),
                ///$$PropertyLocationLatitudeMinutes_DisplayName, Latitude (Minutes)
                "Latitude (Minutes)",
                27,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLatitudeMinutes_Description, The north-south coordinate's minutes, where 0 is the equator. Enter a value from 0 to 59, so 59.9 is entered as 59.
                nameof(PropertyLocationLatitudeMinutes));

        public static readonly EnumBlockPropertyDescriptor<LatitudeSign> PropertyLocationLatitudeSign =
            new EnumBlockPropertyDescriptor<LatitudeSign>(
                ///$$PropertyLocationLatitudeSign_Name, Latitude Sign
                nameof(PropertyLocationLatitudeSign),
                ///$$PropertyLocationLatitudeSign_DisplayName, Latitude Sign
                "Latitude Sign",
                LatitudeSign.North,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLatitudeSign_Description, The location's north-south direction.
                nameof(PropertyLocationLatitudeSign));

        /// <summary>
        /// With the minutes default below, the default longitude is 13°18′, which is 13 + 18/60 =
        /// 13.3 degrees. Whether it lies east or west comes from PropertyLocationLongitudeSign.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyLocationLongitudeDegrees =
            new Int64BlockPropertyDescriptor(
                ///$$PropertyLocationLongitudeDegrees_Name, Longitude Degrees
                nameof(PropertyLocationLongitudeDegrees),
                ///$$PropertyLocationLongitudeDegrees_DisplayName, Longitude (Degrees)
                "Longitude (Degrees)",
                13,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLongitudeDegrees_Description, The east-west coordinate down to whole degrees, where 0 is the Prime Meridian.
                nameof(PropertyLocationLongitudeDegrees));

        public static readonly Int64BlockPropertyDescriptor PropertyLocationLongitudeMinutes =
            new Int64BlockPropertyDescriptor(
                ///$$PropertyLocationLongitudeMinutes_Name, Longitude Minutes
                nameof(PropertyLocationLongitudeMinutes),
                ///$$PropertyLocationLongitudeMinutes_DisplayName, Longitude (Minutes)
                "Longitude (Minutes)",
                18,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLongitudeMinutes_Description, The east-west coordinate's minutes, where 0 is the Prime Meridian. Enter a value from 0 to 59, so 59.9 is entered as 59.
                nameof(PropertyLocationLongitudeMinutes));

        public static readonly EnumBlockPropertyDescriptor<LongitudeSign> PropertyLocationLongitudeSign =
            new EnumBlockPropertyDescriptor<LongitudeSign>(
                ///$$PropertyLocationLongitudeSign_Name, Longitude Sign
                nameof(PropertyLocationLongitudeSign),
                ///$$PropertyLocationLongitudeSign_DisplayName, Longitude Sign
                "Longitude Sign",
                LongitudeSign.West,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLocationLongitudeSign_Description, The location's east-west direction.
                nameof(PropertyLocationLongitudeSign));

        /// <summary>
        /// The value is in seconds. The default of 0 leaves the event time unshifted.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyTimeOffset =
            new Int64BlockPropertyDescriptor(
                nameof(PropertyTimeOffset),
                ///$$PropertyTimeOffset_DisplayName, Time Offset
                nameof(PropertyTimeOffset),
                0,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyTimeOffset_Description, The time to prepend the date and subtract to find when a twilight or astronomic event occurs, in seconds. Use a positive value since addition is applied mathmatically. Enter the event's name again into Target Time field to get the time.
                nameof(PropertyTimeOffset));

        /// <summary>
        /// The value is in seconds, counted from the start of the twilight event. The default of 0
        /// puts the cap at that start.
        /// </summary>
        public static readonly Int64BlockPropertyDescriptor PropertyLatestStartOffset =
            new Int64BlockPropertyDescriptor(
                nameof(PropertyLatestStartOffset),
                ///$$PropertyLatestStartOffset_DisplayName, Latest Start Offset
                nameof(PropertyLatestStartOffset),
                0,
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyLatestStartOffset_Description, The amount of time, in seconds, since the current twilight event's start, at which the calculation is capped. Subtraction is applied mathematically. Use a negative value to have the capping time occur after the twilight event's start.
                nameof(PropertyLatestStartOffset));

        /// <summary>
        /// The three time-zone name properties are free strings. No range or format rule is
        /// attached to them in this class.
        /// </summary>
        public static readonly StringBlockPropertyDescriptor PropertyTimeZoneStandardName =
            new StringBlockPropertyDescriptor(
                nameof(PropertyTimeZoneStandardName),
                ///$$PropertyTimeZoneStandardName_DisplayName, Current Standard Time Zone
                nameof(PropertyTimeZoneStandardName),
                "127.0.0.1",
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyTimeZoneStandardName_Description, The name of what this location's time zone is called when that zone does not observe daylight savings time or one of its brethren; or what this location's time zone will be called when that zone returns from daylight savings time or one of its brethren.
                nameof(PropertyTimeZoneStandardName));

        public static readonly StringBlockPropertyDescriptor PropertyTimeZoneDisplayName =
            new StringBlockPropertyDescriptor(
                ///$$PropertyTimeZoneDisplayName_Name, Current display time zone
                nameof(PropertyTimeZoneDisplayName),
                ///$$PropertyTimeZoneDisplayName_DisplayName, Current Display Time Zone
                nameof(PropertyTimeZoneDisplayName),
                "127.0.0.1",
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyTimeZoneDisplayName_Description, The full name of the time zone, the Current Standard Time Zone final part, and this location's time zone offset from UTC.
                nameof(PropertyTimeZoneDisplayName));

        public static readonly StringBlockPropertyDescriptor PropertyTimeZoneDaylightName =
            new StringBlockPropertyDescriptor(
                nameof(PropertyTimeZoneDaylightName),
                ///$$PropertyTimeZoneDaylightName_DisplayName, Current Daylight Saving Time Zone
                nameof(PropertyTimeZoneDaylightName),
                "127.0.0.1",
                WorkflowPropertyAccess.FullAccess,
                ///$$PropertyTimeZoneDaylightName_Description, The name of what this location's time zone is called when that zone observes daylight savings time or one of its brethren.
                nameof(PropertyTimeZoneDaylightName));

        /// <summary>
        /// Static field initializers run in textual order before this body, so every descriptor
        /// exists when its attributes are added. The attributes are attached once, on first use of
        /// the class, before any outside code can read a descriptor.
        /// </summary>
        static AstronomicBlock()
        {
            // The bounds are long literals, the same type as the values of the Int64 descriptors
            // they constrain. The same 0 to 60 bounds apply to both minutes properties.
            PropertyLocationLongitudeMinutes.AddAttributes(
                new BlockPropertyValueRangeAttribute(0L, 60L),
                new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationLatitudeMinutes.AddAttributes(
                new BlockPropertyValueRangeAttribute(0L, 60L),
                new BlockPropertyPropertyGridVisibleAttribute(false));
            // Degrees for latitude and longitude share the 0 to 360 bounds. The north-south and
            // east-west direction is carried by the separate sign properties, not by a negative
            // degree value.
            PropertyLocationLongitudeDegrees.AddAttributes(
                new BlockPropertyValueRangeAttribute(0L, 360L),
                new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationLatitudeDegrees.AddAttributes(
                new BlockPropertyValueRangeAttribute(0L, 360L),
                new BlockPropertyPropertyGridVisibleAttribute(false));

            // Every property of this block is hidden from the property grid, including the ones
            // given ranges above. Each still has its default value and full access.
            PropertyAstronomicEvent.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTwilight.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTimeZoneStandardName.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTimeZoneDisplayName.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTimeZoneDaylightName.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationName.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationCountry.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationLatitudeSign.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLocationLongitudeSign.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyTimeOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
            PropertyLatestStartOffset.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
        }
    }
}
