/*
 * Clipping 2D color render effect contract exposing a read-write double SizeY.
 */
namespace Scripting
{
    public interface IClippingColorEffect : IClippingEffect, IColor2DRenderEffect, IColor2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        double SizeY { get; set; }
    }
}
