namespace Scripting
{
    /// <summary>
    /// Generated scripting interface of an animation that steps from key frame to key frame.
    /// </summary>
    public interface IStepAnimation : IKeyFrameAnimation
    {
    }
}
