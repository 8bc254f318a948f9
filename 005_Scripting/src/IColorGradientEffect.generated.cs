/*
 * Extends IColor1DRenderEffect for the gradient effect with a settable InvertDirection flag.
 */
namespace Scripting
{
    public  interface IColorGradientEffect : Scripting.IColor1DRenderEffect
    {
        bool InvertDirection { get; set; }
    }
}
