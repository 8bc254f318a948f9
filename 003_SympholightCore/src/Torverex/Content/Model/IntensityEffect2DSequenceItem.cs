namespace Torverex.Content.Model
{
    /// <summary>
    /// A sequence item playing a 2D intensity effect.
    /// </summary>
    public static class IntensityEffect2DSequenceItem
    {
        public static readonly ContentClass Class = new ContentClass("IntensityEffect2DSequenceItem", "IntensityEffect2DSequenceItem", "A sequence item playing a 2D intensity effect.", ChannelGroupEffect2DSequenceItem.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType("IntensityEffect2DSequenceItem", "IntensityEffect2DSequenceItem", Class);
    }
}
