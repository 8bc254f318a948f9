namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects made of layers.
    /// </summary>
    public static class LayeredEffect
    {
        public static readonly ContentClass Class = new ContentClass("LayeredEffect", "Layered Effect", "An effect made of layers.", RenderEffect.Class, null, null);
    }
}
