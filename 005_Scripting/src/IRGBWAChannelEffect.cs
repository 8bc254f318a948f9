namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect taking one RGBWA channel of an RGBW effect.
    /// </summary>
    public interface IRGBWAChannelEffect : ITransformEffect
    {
    }
}
