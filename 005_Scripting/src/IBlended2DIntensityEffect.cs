/*
 * 2D blended intensity transform effect contract adding a read-write float Opacity to its bases.
 */
namespace Scripting
{
    public interface IBlended2DIntensityEffect : IBlendedIntensityEffect, IBlendedEffect, IIntensity2DTransformEffect, IIntensity2DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
