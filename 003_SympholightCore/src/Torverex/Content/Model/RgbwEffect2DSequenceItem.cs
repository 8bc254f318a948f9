namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 2D RGBW effect.
    /// </summary>
    public static class RgbwEffect2DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("RGBWEffect2DSequenceItem", "RGBWEffect2DSequenceItem", "A sequence item playing a 2D RGBW effect.", ChannelGroupEffect2DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("RGBWEffect2DSequenceItem", "RGBWEffect2DSequenceItem", Class);
    }
}
