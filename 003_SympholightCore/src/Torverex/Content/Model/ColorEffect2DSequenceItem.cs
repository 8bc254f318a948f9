namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 2D colour effect.
    /// </summary>
    public static class ColorEffect2DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("ColorEffect2DSequenceItem", "ColorEffect2DSequenceItem", "A sequence item playing a 2D colour effect.", ChannelGroupEffect2DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ColorEffect2DSequenceItem", "ColorEffect2DSequenceItem", Class);
    }
}
