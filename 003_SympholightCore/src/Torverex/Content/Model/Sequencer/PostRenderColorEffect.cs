namespace Torverex.Content.Model.Sequencer
{
    /// <summary>
    /// The post-render step of the colour output.
    /// </summary>
    public static class PostRenderColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("PostRenderColorEffect", "Post-render Colour Effect", "The post-render step of the colour output.", PostRenderEffect.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
