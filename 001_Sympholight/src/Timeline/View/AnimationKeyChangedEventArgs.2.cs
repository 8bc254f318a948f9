/*
 * The kinds of animation key edits, including normal and small value steps, and the delegate that
 * reports them.
 */
namespace Sympholight.Timeline.View
{
    public enum AnimationKeyChangedAction
    {
        AddKey,
        RemoveKey,
        MoveKey,
        ValueIncrease,
        ValueDecrease,
        SmallValueIncrease,
        SmallValueDecrease,
    }

    public delegate void AnimationKeyChangedEventHandler(object sender, AnimationKeyChangedEventArgs args);
}
