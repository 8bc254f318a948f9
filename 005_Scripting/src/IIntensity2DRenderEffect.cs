namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D intensity effect rendering output of its own.
    /// </summary>
    public interface IIntensity2DRenderEffect : IIntensity2DEffect, IRenderEffect
    {
    }
}
