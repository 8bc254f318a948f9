namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a circular effect.
    /// </summary>
    public interface ICircularEffect : IRenderEffect
    {
    }
}
