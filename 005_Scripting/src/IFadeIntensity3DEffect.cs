namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D intensity fade effect.
    /// </summary>
    public interface IFadeIntensity3DEffect : IIntensity3DRenderEffect
    {
    }
}
