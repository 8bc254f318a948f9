namespace Torverex.Content.Model.Sequencer
{
    /// <summary>
    /// A step applied to the whole rendered output, after all sequences.
    /// </summary>
    public static class PostRenderEffect
    {
        public static readonly FloatPropertyDescriptor PropertyOpacity = new FloatPropertyDescriptor("Opacity", "Opacity", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 100f,
            "The opacity the step applies, in percent.");

        public static readonly ContentClass Class = new ContentClass("PostRenderEffect", "Post-render Effect", "A step applied to the rendered output.",
            new ContentObjectPropertyDescriptor[] { PropertyOpacity }, null);
    }
}
