using Torverex.Content.Model;

namespace Torverex.Content.Model.Animation
{
    /// <summary>
    /// The key frame animations as the editor names them: the step and linear animation classes of
    /// <see cref="KeyFrameAnimationTypes"/> and the identifier of an animation's key frames.
    /// </summary>
    public static class KeyFrameAnimationDescription
    {
        /// <summary>
        /// The identifier of the property that holds an animation's key frames.
        /// </summary>
        public const string PropertyNameKeyFrames = "KeyFrames";

        public static ContentClass StepAnimation => KeyFrameAnimationTypes.StepAnimationClass;

        public static ContentClass LinearAnimation => KeyFrameAnimationTypes.LinearAnimationClass;
    }
}
