/*
 * Circular 2D intensity render effect contract adding a read-write FillExterior flag to its bases.
 */
namespace Scripting
{
    public interface ICircularIntensityEffect : ICircularEffect, IRatioAdaptable, IIntensity2DRenderEffect, IIntensity2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        bool FillExterior { get; set; }
    }
}
