/*
 * Extends IIntensity1DRenderEffect for the trigonometric effect with a settable double Speed.
 */
namespace Scripting
{
    public  interface ITrigonometricIntensityEffect : Scripting.IIntensity1DRenderEffect
    {
        double Speed { get; set; }
    }
}
