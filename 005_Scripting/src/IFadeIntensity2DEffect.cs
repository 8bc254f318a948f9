namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D intensity fade effect.
    /// </summary>
    public interface IFadeIntensity2DEffect : IIntensity2DRenderEffect
    {
    }
}
