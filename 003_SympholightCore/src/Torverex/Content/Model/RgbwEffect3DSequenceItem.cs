namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 3D RGBW effect.
    /// </summary>
    public static class RgbwEffect3DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("RGBWEffect3DSequenceItem", "RGBWEffect3DSequenceItem", "A sequence item playing a 3D RGBW effect.", ChannelGroupEffect3DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("RGBWEffect3DSequenceItem", "RGBWEffect3DSequenceItem", Class);
    }
}
