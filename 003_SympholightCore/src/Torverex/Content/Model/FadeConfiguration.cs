namespace Torverex.Content.Model
{
    /// <summary>
    /// How a sequence item fades in or out.
    /// </summary>
    public static class FadeConfiguration
    {
        private static readonly EnumPropertyType<InterpolationType> InterpolationTypeType = new EnumPropertyType<InterpolationType>("InterpolationType");

        public static readonly TimePropertyDescriptor PropertyLength = new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, "The length of the fade in microseconds.");

        public static readonly BoolPropertyDescriptor PropertyIsEnabled = new BoolPropertyDescriptor("IsEnabled", "Enabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether the fade takes place.");

        public static readonly EnumPropertyDescriptor<InterpolationType> PropertyInterpolation = new EnumPropertyDescriptor<InterpolationType>("Interpolation", "Interpolation", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
            InterpolationTypeType, InterpolationType.Linear, "The curve of the fade.");

        public static readonly ContentClass Class = new ContentClass("FadeConfiguration", "Fade Configuration", "How a sequence item fades in or out.",
            new ContentObjectPropertyDescriptor[] { PropertyLength, PropertyIsEnabled, PropertyInterpolation }, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
