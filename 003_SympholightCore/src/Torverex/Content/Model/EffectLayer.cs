namespace Torverex.Content.Model
{
    /// <summary>
    /// The class of the layers of a layered effect.
    /// </summary>
    public static class EffectLayer
    {
        public static readonly ContentClass Class = new ContentClass("EffectLayer", "Effect Layer", "A layer of a layered effect.", PropertyAnimator.Class, null, null);
    }
}
