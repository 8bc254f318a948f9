namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an animation that runs linearly between key frames.
    /// </summary>
    public interface ILinearAnimation : IKeyFrameAnimation
    {
    }
}
