namespace Torverex.Content.Model.IntensityEffects
{
    /// <summary>
    /// The classes of the effects with intensity output, by the dimension of the positions they render
    /// (1D: a line, 2D: a layout plane, 3D: a layout space): all such effects, the render effects
    /// (output of their own) and the transform effects (changing the output of another effect).
    /// </summary>
    public static class IntensityEffectContentClasses
    {
        public static readonly ContentClass IntensityEffect1D = new ContentClass("IntensityEffect1D", "Intensity Effect 1D", "An effect with intensity output at 1D positions.", Effect.Class, null, null);

        public static readonly ContentClass IntensityEffect2D = new ContentClass("IntensityEffect2D", "Intensity Effect 2D", "An effect with intensity output at 2D positions.", Effect.Class, null, null);

        public static readonly ContentClass IntensityEffect3D = new ContentClass("IntensityEffect3D", "Intensity Effect 3D", "An effect with intensity output at 3D positions.", Effect.Class, null, null);

        public static readonly ContentClass RenderEffect1D = new ContentClass("IntensityRenderEffect1D", "Intensity Render Effect 1D", "A render effect with intensity output at 1D positions.", RenderEffect.Class, IntensityEffect1D, null, null);

        public static readonly ContentClass RenderEffect2D = new ContentClass("IntensityRenderEffect2D", "Intensity Render Effect 2D", "A render effect with intensity output at 2D positions.", RenderEffect.Class, IntensityEffect2D, null, null);

        public static readonly ContentClass RenderEffect3D = new ContentClass("IntensityRenderEffect3D", "Intensity Render Effect 3D", "A render effect with intensity output at 3D positions.", RenderEffect.Class, IntensityEffect3D, null, null);

        public static readonly ContentClass TransformEffect1D = new ContentClass("IntensityTransformEffect1D", "Intensity Transform Effect 1D", "An effect changing intensity output at 1D positions.", TransformEffect.Class, IntensityEffect1D, null, null);

        public static readonly ContentClass TransformEffect2D = new ContentClass("IntensityTransformEffect2D", "Intensity Transform Effect 2D", "An effect changing intensity output at 2D positions.", TransformEffect.Class, IntensityEffect2D, null, null);

        public static readonly ContentClass TransformEffect3D = new ContentClass("IntensityTransformEffect3D", "Intensity Transform Effect 3D", "An effect changing intensity output at 3D positions.", TransformEffect.Class, IntensityEffect3D, null, null);
    }
}
