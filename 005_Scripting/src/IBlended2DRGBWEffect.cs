/*
 * 2D blended RGBW transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended2DRGBWEffect : IBlendedRGBWEffect, IBlendedEffect, IRGBW2DTransformEffect, IRGBW2DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
