namespace Torverex.Content.Model.Sequencer
{
    /// <summary>
    /// The post-render step of the RGBW output.
    /// </summary>
    public static class PostRenderRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("PostRenderRgbwEffect", "Post-render RGBW Effect", "The post-render step of the RGBW output.", PostRenderEffect.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
