namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a 3D colour effect rendering output of its own.
    /// </summary>
    public interface IColor3DRenderEffect : IColor3DEffect, IRenderEffect
    {
    }
}
