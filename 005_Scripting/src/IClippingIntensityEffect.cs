/*
 * Clipping 2D intensity render effect contract exposing a read-write double SizeY.
 */
namespace Scripting
{
    public interface IClippingIntensityEffect : IClippingEffect, IIntensity2DRenderEffect, IIntensity2DEffect, IRenderEffect, IEffect, IRuntimeContentObject
    {
        double SizeY { get; set; }
    }
}
