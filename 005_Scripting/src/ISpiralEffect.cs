namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a spiral effect.
    /// </summary>
    public interface ISpiralEffect : IRenderEffect
    {
    }
}
