namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of the post-render step of the RGBW output.
    /// </summary>
    public interface IPostRenderRgbwOpacityEffect : IPostRenderEffect
    {
    }
}
