namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D RGBW effect.
    /// </summary>
    public interface IRGBW3DEffect : IEffect
    {
    }
}
