using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// All actions that change a <see cref="AnimationKey"/>.
    /// </summary>
    public enum AnimationKeyChangedAction
    {
        /// <summary>
        /// Add an animation key.
        /// </summary>
        AddKey,

        /// <summary>
        /// Remove an animation key.
        /// </summary>
        RemoveKey,

        /// <summary>
        /// The animation key has been moved.
        /// </summary>
        MoveKey,

        /// <summary>
        /// The value of the animation key is increased.
        /// </summary>
        ValueIncrease,

        /// <summary>
        /// The value of the animation key is decreased.
        /// </summary>
        ValueDecrease,

        /// <summary>
        /// The value of the animation key is increased by a small value.
        /// </summary>
        SmallValueIncrease,

        /// <summary>
        /// The value of the animation key is decreased by a small value.
        /// </summary>
        SmallValueDecrease,
        Moved,
        PositionChanged,
        ValueChanged
    }
}
