namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a polygon effect.
    /// </summary>
    public interface IPolygonEffect : IRenderEffect
    {
    }
}
