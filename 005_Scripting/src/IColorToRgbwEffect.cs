namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect turning colour output into RGBW.
    /// </summary>
    public interface IColorToRgbwEffect : IRenderEffect
    {
    }
}
