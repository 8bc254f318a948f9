namespace Torverex.Content.Model
{
    /// <summary>
    /// The sequence items that play an effect on a channel group, for colour, intensity and RGBW
    /// effects in 2D and 3D.
    /// </summary>
    public static class ChannelGroupEffectSequenceItem
    {
        public static readonly ObjectRefPropertyDescriptor PropertyEffect = new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Effect.Class, "The effect the item plays.");

        /// <summary>
        /// The channel group (the ID of its layout group) the item plays on.
        /// </summary>
        public static readonly StringPropertyDescriptor PropertyTarget = new StringPropertyDescriptor("Target", "Target", ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, null, "The channel group the item plays on.");

        public static readonly ContentClass Class = new ContentClass("ChannelGroupEffectSequenceItem", "Effect Item", "A sequence item playing an effect on a channel group.", SequenceItem.Class,
            new ContentObjectPropertyDescriptor[] { PropertyEffect, PropertyTarget }, null);

        public static ContentObjectType ColorType2D
        {
            get { return ColorEffect2DSequenceItem.Type; }
        }

        public static ContentObjectType ColorType3D
        {
            get { return ColorEffect3DSequenceItem.Type; }
        }

        public static ContentObjectType IntensityType2D
        {
            get { return IntensityEffect2DSequenceItem.Type; }
        }

        public static ContentObjectType IntensityType3D
        {
            get { return IntensityEffect3DSequenceItem.Type; }
        }

        public static ContentObjectType RgbwType2D
        {
            get { return RgbwEffect2DSequenceItem.Type; }
        }

        public static ContentObjectType RgbwType3D
        {
            get { return RgbwEffect3DSequenceItem.Type; }
        }
    }
}
