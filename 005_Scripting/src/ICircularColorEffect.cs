/*
 * Circular 2D color render effect contract adding a read-write FillExterior flag to its bases.
 */
namespace Scripting
{
    public interface ICircularColorEffect : ICircularEffect, IRatioAdaptable, IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        bool FillExterior { get; set; }
    }
}
