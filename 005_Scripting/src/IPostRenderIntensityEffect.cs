namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of the post-render step of the intensity output.
    /// </summary>
    public interface IPostRenderIntensityEffect : IPostRenderEffect
    {
    }
}
