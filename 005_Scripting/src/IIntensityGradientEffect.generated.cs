/*
 * Extends IIntensity1DRenderEffect for the intensity gradient with a settable InvertDirection
 * flag.
 */
namespace Scripting
{
    public  interface IIntensityGradientEffect : Scripting.IIntensity1DRenderEffect
    {
        bool InvertDirection { get; set; }
    }
}
