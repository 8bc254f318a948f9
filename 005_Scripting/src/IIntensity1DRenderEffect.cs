namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D intensity effect rendering output of its own.
    /// </summary>
    public interface IIntensity1DRenderEffect : IIntensity1DEffect, IRenderEffect
    {
    }
}
