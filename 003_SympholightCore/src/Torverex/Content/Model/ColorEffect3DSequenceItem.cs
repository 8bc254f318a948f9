namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 3D colour effect.
    /// </summary>
    public static class ColorEffect3DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("ColorEffect3DSequenceItem", "ColorEffect3DSequenceItem", "A sequence item playing a 3D colour effect.", ChannelGroupEffect3DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ColorEffect3DSequenceItem", "ColorEffect3DSequenceItem", Class);
    }
}
