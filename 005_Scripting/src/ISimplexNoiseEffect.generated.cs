/*
 * Extends IIntensity2DRenderEffect for simplex noise with a settable double Speed.
 */
namespace Scripting
{
    public  interface ISimplexNoiseEffect : Scripting.IIntensity2DRenderEffect
    {
        double Speed { get; set; }
    }
}
