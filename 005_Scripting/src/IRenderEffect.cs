namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect that renders output of its own.
    /// </summary>
    public interface IRenderEffect : IEffect
    {
    }
}
