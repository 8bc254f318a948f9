namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D intensity effect changing the output of other effects.
    /// </summary>
    public interface IIntensity2DTransformEffect : IIntensity2DEffect, ITransformEffect
    {
    }
}
