/*
 * 3D blended color transform effect contract adding a read-write float Opacity.
 */
namespace Scripting
{
    public interface IBlended3DColorEffect : IBlendedColorEffect, IBlendedEffect, IColor3DTransformEffect, IColor3DEffect, ITransformEffect, IEffect, IRuntimeContentObject
    {
        float Opacity { get; set; }
    }
}
