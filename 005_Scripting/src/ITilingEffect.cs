namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect tiling another effect.
    /// </summary>
    public interface ITilingEffect : IRenderEffect
    {
    }
}
