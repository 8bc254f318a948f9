using Sympholight.Timeline.View;
using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Interface for <see cref="AnimationKey"/> and <see cref="CueAnimationKey"/>.
    /// </summary>
    public interface IKeyContent
    {
        /// <summary>
        /// Sets the animation key this content represents and its index.
        /// </summary>
        void SetKey(AnimationKey key);
        void SetIndex(int index);
    }
}
