/*
 * Extends IColor3DRenderEffect for the solid color fade with a settable double CyclesPerSecond.
 */
namespace Scripting
{
    public  interface ISolidColorFadeEffect3D : Scripting.IColor3DRenderEffect
    {
        double CyclesPerSecond { get; set; }
    }
}
