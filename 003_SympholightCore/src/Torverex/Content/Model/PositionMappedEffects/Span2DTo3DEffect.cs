namespace Torverex.Content.Model.PositionMappedEffects
{
    /// <summary>
    /// The base of the effects that spread a 2D effect over 3D (colour and intensity).
    /// </summary>
    public static class Span2DTo3DEffect
    {
        /// <summary>
        /// The property holding the 2D effect that is spread.
        /// </summary>
        public const string PropertyNameEffect = "_2DEffect";

        public static readonly ContentClass Class = new ContentClass("Span2DTo3DEffect", "Span2DTo3DEffect", "An effect spread from 2D to 3D.", RenderEffect.Class, null, null);
    }
}
