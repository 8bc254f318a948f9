namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a tangential effect.
    /// </summary>
    public interface ITangentialEffect : IRenderEffect
    {
    }
}
