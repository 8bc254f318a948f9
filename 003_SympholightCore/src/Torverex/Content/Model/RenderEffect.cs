namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects that render output of their own.
    /// </summary>
    public static class RenderEffect
    {
        public static readonly ContentClass Class = new ContentClass("RenderEffect", "Render Effect", "An effect rendering output of its own.", Effect.Class, null, null);
    }
}
