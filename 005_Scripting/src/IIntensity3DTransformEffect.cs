namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D intensity effect changing the output of other effects.
    /// </summary>
    public interface IIntensity3DTransformEffect : IIntensity3DEffect, ITransformEffect
    {
    }
}
