namespace Torverex.Content.Model.Sequencer
{
    /// <summary>
    /// The post-render step of the intensity output.
    /// </summary>
    public static class PostRenderIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("PostRenderIntensityEffect", "Post-render Intensity Effect", "The post-render step of the intensity output.", PostRenderEffect.Class, null, null);

        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
