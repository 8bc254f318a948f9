/*
 * Extends IColor1DRenderEffect for the solid color fade with a settable double CyclesPerSecond.
 */
namespace Scripting
{
    public  interface ISolidColorFadeEffect : Scripting.IColor1DRenderEffect
    {
        double CyclesPerSecond { get; set; }
    }
}
