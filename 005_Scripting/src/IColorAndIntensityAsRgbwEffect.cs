namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect making RGBW output from a colour and an intensity effect.
    /// </summary>
    public interface IColorAndIntensityAsRgbwEffect : IRenderEffect
    {
    }
}
