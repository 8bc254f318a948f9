namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 2D colour effect rendering output of its own.
    /// </summary>
    public interface IColor2DRenderEffect : IColor2DEffect, IRenderEffect
    {
    }
}
