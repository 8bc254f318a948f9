namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 1D colour effect rendering output of its own.
    /// </summary>
    public interface IColor1DRenderEffect : IColor1DEffect, IRenderEffect
    {
    }
}
