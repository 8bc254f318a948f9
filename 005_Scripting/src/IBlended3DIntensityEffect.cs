/*
 * 3D blended intensity transform effect contract adding a read-write float Opacity to its bases.
 */
namespace Scripting
{
    public interface IBlended3DIntensityEffect : IBlendedIntensityEffect, IBlendedEffect, IIntensity3DTransformEffect, IIntensity3DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
