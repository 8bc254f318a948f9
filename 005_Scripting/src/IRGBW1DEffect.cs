namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D RGBW effect.
    /// </summary>
    public interface IRGBW1DEffect : IEffect
    {
    }
}
