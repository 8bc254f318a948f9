/*
 * 3D blended RGBW transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended3DRGBWEffect : IBlendedRGBWEffect, IBlendedEffect, IRGBW3DTransformEffect, IRGBW3DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
