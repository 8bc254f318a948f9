namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D white noise intensity effect.
    /// </summary>
    public interface IWhiteNoiseEffect1D : IIntensity1DRenderEffect
    {
    }
}
