namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect made of layers.
    /// </summary>
    public interface ILayeredEffect : IRenderEffect
    {
    }
}
