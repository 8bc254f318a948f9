namespace Scripting
{
    public  interface IRunningTextEffect : Scripting.IIntensity2DRenderEffect
    {
        /// <summary>
        /// Alignment uses a type from the content model's intensity effects namespace.
        /// </summary>
        Torverex.Content.Model.IntensityEffects.Effects.RunningTextAlignment Alignment { get; set; }
    }
}
