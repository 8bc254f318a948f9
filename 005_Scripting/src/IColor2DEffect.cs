namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D colour effect.
    /// </summary>
    public interface IColor2DEffect : IEffect
    {
    }
}
