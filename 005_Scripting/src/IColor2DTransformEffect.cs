namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D colour effect changing the output of other effects.
    /// </summary>
    public interface IColor2DTransformEffect : IColor2DEffect, ITransformEffect
    {
    }
}
