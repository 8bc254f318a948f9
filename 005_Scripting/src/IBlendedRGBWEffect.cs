namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a blended RGBW effect.
    /// </summary>
    public interface IBlendedRGBWEffect : IBlendedEffect
    {
    }
}
