namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D white noise intensity effect.
    /// </summary>
    public interface IWhiteNoiseEffect2D : IIntensity2DRenderEffect
    {
    }
}
