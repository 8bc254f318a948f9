namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a blended colour effect.
    /// </summary>
    public interface IBlendedColorEffect : IBlendedEffect
    {
    }
}
