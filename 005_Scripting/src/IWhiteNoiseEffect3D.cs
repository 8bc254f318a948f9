namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D white noise intensity effect.
    /// </summary>
    public interface IWhiteNoiseEffect3D : IIntensity3DRenderEffect
    {
    }
}
