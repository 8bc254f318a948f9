/*
 * 2D blended color transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended2DColorEffect : IBlendedColorEffect, IBlendedEffect, IColor2DTransformEffect, IColor2DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
