namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D intensity effect rendering output of its own.
    /// </summary>
    public interface IIntensity3DRenderEffect : IIntensity3DEffect, IRenderEffect
    {
    }
}
