/*
 * Extends IIntensity1DRenderEffect for the wipe effect with a settable double SoftEdgeWidth.
 */
namespace Scripting
{
    public  interface IIntensityWipeEffect : Scripting.IIntensity1DRenderEffect
    {
        double SoftEdgeWidth { get; set; }
    }
}
