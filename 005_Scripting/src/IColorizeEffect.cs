namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect colouring intensity output through a gradient.
    /// </summary>
    public interface IColorizeEffect : IRenderEffect
    {
    }
}
