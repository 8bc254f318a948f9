namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of a step applied to the rendered output.
    /// </summary>
    public interface IPostRenderEffect : IRuntimeContentObject
    {
    }
}
