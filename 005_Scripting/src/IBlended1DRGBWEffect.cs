/*
 * 1D blended RGBW transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended1DRGBWEffect : IBlendedRGBWEffect, IBlendedEffect, IRGBW1DTransformEffect, IRGBW1DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
