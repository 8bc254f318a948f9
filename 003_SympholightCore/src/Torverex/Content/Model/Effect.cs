namespace Torverex.Content.Model
{
    /// <summary>
    /// The class all effects derive from.
    /// </summary>
    public static class Effect
    {
        public static readonly ContentClass Class = new ContentClass("Effect", "Effect", "An effect.", PropertyAnimator.Class, null, null);
    }
}
