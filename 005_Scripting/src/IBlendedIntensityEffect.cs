namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a blended intensity effect.
    /// </summary>
    public interface IBlendedIntensityEffect : IBlendedEffect
    {
    }
}
