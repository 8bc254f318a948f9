/*
 * Extends IColor2DRenderEffect for the solid color fade with a settable double CyclesPerSecond.
 */
namespace Scripting
{
    public  interface ISolidColorFadeEffect2D : Scripting.IColor2DRenderEffect
    {
        double CyclesPerSecond { get; set; }
    }
}
