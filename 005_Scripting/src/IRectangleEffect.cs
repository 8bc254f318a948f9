namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a rectangle effect.
    /// </summary>
    public interface IRectangleEffect : IRenderEffect
    {
    }
}
