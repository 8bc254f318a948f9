/*
 * 1D blended color transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended1DColorEffect : IBlendedColorEffect, IBlendedEffect, IColor1DTransformEffect, IColor1DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
