namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D intensity effect changing the output of other effects.
    /// </summary>
    public interface IIntensity1DTransformEffect : IIntensity1DEffect, ITransformEffect
    {
    }
}
