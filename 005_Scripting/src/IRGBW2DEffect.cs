namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D RGBW effect.
    /// </summary>
    public interface IRGBW2DEffect : IEffect
    {
    }
}
