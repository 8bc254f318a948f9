namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect turning RGBW output into intensity.
    /// </summary>
    public interface IDecolorizeRGBWAEffect : IRenderEffect
    {
    }
}
