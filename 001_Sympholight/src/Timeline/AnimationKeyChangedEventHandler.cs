using Sympholight.Timeline.View;

namespace Sympholight.Timeline
{
    /// <summary>
    /// A delegate to receive events that a <see cref="AnimationKey"/> has changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="AnimationKeyChangedEventArgs"/> instance containing the event data.</param>
    public delegate void AnimationKeyChangedEventHandler(object sender, AnimationKeyChangedEventArgs args);
}
