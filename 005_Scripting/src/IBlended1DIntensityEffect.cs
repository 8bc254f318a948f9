/*
 * 1D blended intensity transform effect contract adding a read-write float Opacity to its bases.
 */
namespace Scripting
{
    public interface IBlended1DIntensityEffect : IBlendedIntensityEffect, IBlendedEffect, IIntensity1DTransformEffect, IIntensity1DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
