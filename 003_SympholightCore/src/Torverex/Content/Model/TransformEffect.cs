namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of effects that change the output of another effect.
    /// </summary>
    public static class TransformEffect
    {
        public static readonly ContentClass Class = new ContentClass("TransformEffect", "Transform Effect", "An effect changing the output of another effect.", Effect.Class, null, null);
    }
}
