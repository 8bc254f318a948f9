namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an effect taking one RGBA channel of a colour effect.
    /// </summary>
    public interface IRGBAChannelEffect : ITransformEffect
    {
    }
}
