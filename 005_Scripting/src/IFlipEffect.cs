namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect flipping another effect.
    /// </summary>
    public interface IFlipEffect : IRenderEffect
    {
    }
}
