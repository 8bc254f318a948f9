namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D colour effect.
    /// </summary>
    public interface IColor1DEffect : IEffect
    {
    }
}
