namespace Torverex.Content.Model
{
    /// <summary>
    /// The sequence items that play an effect on a channel group, for colour, intensity and RGBW
    /// effects in 2D and 3D.
    /// </summary>
    public static class ChannelGroupEffectSequenceItem
    {
        public static readonly ObjectRefPropertyDescriptor PropertyEffect = new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Effect.Class, "The effect the item plays.");

        public static readonly ContentClass Class = new ContentClass("ChannelGroupEffectSequenceItem", "Effect Item", "A sequence item playing an effect on a channel group.", SequenceItem.Class,
            new ContentObjectPropertyDescriptor[] { PropertyEffect }, null);

        public static readonly ContentObjectType ColorType2D = new ContentObjectType("ColorEffect2DSequenceItem", "ColorEffect2DSequenceItem", new ContentClass("ColorEffect2DSequenceItem", "ColorEffect2DSequenceItem", "A sequence item playing a 2D colour effect.", Class, null, null));

        public static readonly ContentObjectType ColorType3D = new ContentObjectType("ColorEffect3DSequenceItem", "ColorEffect3DSequenceItem", new ContentClass("ColorEffect3DSequenceItem", "ColorEffect3DSequenceItem", "A sequence item playing a 3D colour effect.", Class, null, null));

        public static readonly ContentObjectType IntensityType2D = new ContentObjectType("IntensityEffect2DSequenceItem", "IntensityEffect2DSequenceItem", new ContentClass("IntensityEffect2DSequenceItem", "IntensityEffect2DSequenceItem", "A sequence item playing a 2D intensity effect.", Class, null, null));

        public static readonly ContentObjectType IntensityType3D = new ContentObjectType("IntensityEffect3DSequenceItem", "IntensityEffect3DSequenceItem", new ContentClass("IntensityEffect3DSequenceItem", "IntensityEffect3DSequenceItem", "A sequence item playing a 3D intensity effect.", Class, null, null));

        public static readonly ContentObjectType RgbwType2D = new ContentObjectType("RGBWEffect2DSequenceItem", "RGBWEffect2DSequenceItem", new ContentClass("RGBWEffect2DSequenceItem", "RGBWEffect2DSequenceItem", "A sequence item playing a 2D RGBW effect.", Class, null, null));

        public static readonly ContentObjectType RgbwType3D = new ContentObjectType("RGBWEffect3DSequenceItem", "RGBWEffect3DSequenceItem", new ContentClass("RGBWEffect3DSequenceItem", "RGBWEffect3DSequenceItem", "A sequence item playing a 3D RGBW effect.", Class, null, null));
    }
}
