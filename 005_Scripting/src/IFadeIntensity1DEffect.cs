namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D intensity fade effect.
    /// </summary>
    public interface IFadeIntensity1DEffect : IIntensity1DRenderEffect
    {
    }
}
