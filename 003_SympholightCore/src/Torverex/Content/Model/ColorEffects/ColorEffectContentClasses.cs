namespace Torverex.Content.Model.ColorEffects
{
    /// <summary>
    /// The classes of the effects with colour output, by the dimension of the positions they render
    /// (1D: a line, 2D: a layout plane, 3D: a layout space): all such effects, the render effects
    /// (output of their own) and the transform effects (changing the output of another effect).
    /// </summary>
    public static class ColorEffectContentClasses
    {
        public static readonly ContentClass ColorEffect1D = new ContentClass("ColorEffect1D", "Colour Effect 1D", "An effect with colour output at 1D positions.", Effect.Class, null, null);

        public static readonly ContentClass ColorEffect2D = new ContentClass("ColorEffect2D", "Colour Effect 2D", "An effect with colour output at 2D positions.", Effect.Class, null, null);

        public static readonly ContentClass ColorEffect3D = new ContentClass("ColorEffect3D", "Colour Effect 3D", "An effect with colour output at 3D positions.", Effect.Class, null, null);

        public static readonly ContentClass RenderEffect1D = new ContentClass("ColorRenderEffect1D", "Colour Render Effect 1D", "A render effect with colour output at 1D positions.", RenderEffect.Class, ColorEffect1D, null, null);

        public static readonly ContentClass RenderEffect2D = new ContentClass("ColorRenderEffect2D", "Colour Render Effect 2D", "A render effect with colour output at 2D positions.", RenderEffect.Class, ColorEffect2D, null, null);

        public static readonly ContentClass RenderEffect3D = new ContentClass("ColorRenderEffect3D", "Colour Render Effect 3D", "A render effect with colour output at 3D positions.", RenderEffect.Class, ColorEffect3D, null, null);

        public static readonly ContentClass TransformEffect1D = new ContentClass("ColorTransformEffect1D", "Colour Transform Effect 1D", "An effect changing colour output at 1D positions.", TransformEffect.Class, ColorEffect1D, null, null);

        public static readonly ContentClass TransformEffect2D = new ContentClass("ColorTransformEffect2D", "Colour Transform Effect 2D", "An effect changing colour output at 2D positions.", TransformEffect.Class, ColorEffect2D, null, null);

        public static readonly ContentClass TransformEffect3D = new ContentClass("ColorTransformEffect3D", "Colour Transform Effect 3D", "An effect changing colour output at 3D positions.", TransformEffect.Class, ColorEffect3D, null, null);
    }
}
