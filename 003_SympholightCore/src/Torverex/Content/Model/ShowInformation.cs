using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The show-wide settings and state: the grand master opacity, default fade times, the
    /// post-render steps and the time the show started.
    /// </summary>
    public static class ShowInformation
    {
        public static readonly FloatPropertyDescriptor PropertyOpacity = new FloatPropertyDescriptor("Opacity", "Grand Master", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 100f,
            "The grand master: the opacity of all output in percent.");

        public static readonly DateTimePropertyDescriptor PropertyDateTime = new DateTimePropertyDescriptor("DateTime", "Date and Time", ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite, DateTime.MinValue,
            "The current date and time.");

        public static readonly DateTimePropertyDescriptor PropertyStartUpTime = new DateTimePropertyDescriptor("StartUpTime", "Start-up Time", ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite, DateTime.MinValue,
            "When the show was started.");

        public static readonly TimePropertyDescriptor PropertyDefaultFadeTime = new TimePropertyDescriptor("DefaultFadeTime", "Default Fade Time", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L,
            "The fade time of new effects in microseconds.");

        public static readonly TimePropertyDescriptor PropertyDefaultMediaFadeTime = new TimePropertyDescriptor("DefaultMediaFadeTime", "Default Media Fade Time", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L,
            "The fade time of new media items in microseconds.");

        public static readonly ObjectRefCollectionPropertyDescriptor PropertyPostRenderSteps = new ObjectRefCollectionPropertyDescriptor("PostRenderSteps", "Post-render Steps",
            ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, Sequencer.PostRenderEffect.Class,
            "The steps applied to the rendered output: colour, intensity and RGBW.");

        public static readonly BoolPropertyDescriptor PropertyIsLivePreviewEnabled = new BoolPropertyDescriptor("IsLivePreviewEnabled", "Live Preview", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false,
            "Whether the editor previews the output live.");

        public static readonly ContentClass Class = new ContentClass("ShowInformation", "Show Information", "The show-wide settings and state.",
            new ContentObjectPropertyDescriptor[] { PropertyOpacity, PropertyDateTime, PropertyStartUpTime, PropertyDefaultFadeTime, PropertyDefaultMediaFadeTime, PropertyPostRenderSteps, PropertyIsLivePreviewEnabled }, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
