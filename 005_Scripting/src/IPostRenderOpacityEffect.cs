namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a post-render step applying an opacity.
    /// </summary>
    public interface IPostRenderOpacityEffect : IPostRenderEffect
    {
    }
}
