namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 3D intensity effect.
    /// </summary>
    public static class IntensityEffect3DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("IntensityEffect3DSequenceItem", "IntensityEffect3DSequenceItem", "A sequence item playing a 3D intensity effect.", ChannelGroupEffect3DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("IntensityEffect3DSequenceItem", "IntensityEffect3DSequenceItem", Class);
    }
}
