namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect turning colour output into intensity.
    /// </summary>
    public interface IDecolorizeEffect : IRenderEffect
    {
    }
}
