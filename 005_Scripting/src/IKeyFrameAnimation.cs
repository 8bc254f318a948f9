namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an animation through key frames.
    /// </summary>
    public interface IKeyFrameAnimation : IAnimationDescription
    {
    }
}
