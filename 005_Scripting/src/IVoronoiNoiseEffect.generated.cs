/*
 * Extends IIntensity2DRenderEffect for Voronoi noise with a settable Balanced flag.
 */
namespace Scripting
{
    public  interface IVoronoiNoiseEffect : Scripting.IIntensity2DRenderEffect
    {
        bool Balanced { get; set; }
    }
}
