namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D intensity effect.
    /// </summary>
    public interface IIntensity1DEffect : IEffect
    {
    }
}
