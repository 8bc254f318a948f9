namespace Torverex.Content.Model.PositionMappedEffects
{
    /// <summary>
    /// The base of the effects that spread a 1D effect over 2D (colour and intensity).
    /// </summary>
    public static class Span1DTo2DEffect
    {
        /// <summary>
        /// The property holding the 1D effect that is spread.
        /// </summary>
        public const string PropertyNameEffect = "_1DEffect";

        public static readonly ContentClass Class = new ContentClass("Span1DTo2DEffect", "Span1DTo2DEffect", "An effect spread from 1D to 2D.", RenderEffect.Class, null, null);
    }
}
