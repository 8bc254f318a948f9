namespace Torverex.Content.Model.RgbwEffects
{
    /// <summary>
    /// The classes of the effects with RGBW output, by the dimension of the positions they render
    /// (1D: a line, 2D: a layout plane, 3D: a layout space): all such effects, the render effects
    /// (output of their own) and the transform effects (changing the output of another effect).
    /// </summary>
    public static class RgbwEffectContentClasses
    {
        public static readonly ContentClass RgbwEffect1D = new ContentClass("RgbwEffect1D", "RGBW Effect 1D", "An effect with RGBW output at 1D positions.", Effect.Class, null, null);

        public static readonly ContentClass RgbwEffect2D = new ContentClass("RgbwEffect2D", "RGBW Effect 2D", "An effect with RGBW output at 2D positions.", Effect.Class, null, null);

        public static readonly ContentClass RgbwEffect3D = new ContentClass("RgbwEffect3D", "RGBW Effect 3D", "An effect with RGBW output at 3D positions.", Effect.Class, null, null);

        public static readonly ContentClass RenderEffect1D = new ContentClass("RgbwRenderEffect1D", "RGBW Render Effect 1D", "A render effect with RGBW output at 1D positions.", RenderEffect.Class, RgbwEffect1D, null, null);

        public static readonly ContentClass RenderEffect2D = new ContentClass("RgbwRenderEffect2D", "RGBW Render Effect 2D", "A render effect with RGBW output at 2D positions.", RenderEffect.Class, RgbwEffect2D, null, null);

        public static readonly ContentClass RenderEffect3D = new ContentClass("RgbwRenderEffect3D", "RGBW Render Effect 3D", "A render effect with RGBW output at 3D positions.", RenderEffect.Class, RgbwEffect3D, null, null);

        public static readonly ContentClass TransformEffect1D = new ContentClass("RgbwTransformEffect1D", "RGBW Transform Effect 1D", "An effect changing RGBW output at 1D positions.", TransformEffect.Class, RgbwEffect1D, null, null);

        public static readonly ContentClass TransformEffect2D = new ContentClass("RgbwTransformEffect2D", "RGBW Transform Effect 2D", "An effect changing RGBW output at 2D positions.", TransformEffect.Class, RgbwEffect2D, null, null);

        public static readonly ContentClass TransformEffect3D = new ContentClass("RgbwTransformEffect3D", "RGBW Transform Effect 3D", "An effect changing RGBW output at 3D positions.", TransformEffect.Class, RgbwEffect3D, null, null);
    }
}
