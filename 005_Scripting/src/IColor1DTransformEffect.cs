namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D colour effect changing the output of other effects.
    /// </summary>
    public interface IColor1DTransformEffect : IColor1DEffect, ITransformEffect
    {
    }
}
