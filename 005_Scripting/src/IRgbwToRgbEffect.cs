namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect turning RGBW output into colour output.
    /// </summary>
    public interface IRgbwToRgbEffect : IRenderEffect
    {
    }
}
