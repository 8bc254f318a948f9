namespace Scripting
{
    /// <summary>
    /// Scroll text in a 2D effect.
    /// </summary>
    public  interface IRunningTextEffect : Scripting.IIntensity2DEffect, Scripting.IIntensity2DRenderEffect
    {
        /// <summary>
        /// Alignment uses a type from the content model's intensity effects namespace.
        /// </summary>
        Torverex.Content.Model.IntensityEffects.Effects.RunningTextAlignment Alignment { get; set; }

        /// <summary>
        /// Sharpness of the rendered text, held as an integer.
        /// </summary>
        int Sharpness { get; set; }
    }
}
