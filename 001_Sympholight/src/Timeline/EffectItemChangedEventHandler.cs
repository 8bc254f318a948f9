using Sympholight.Timeline.View;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Use this delegate for events of <see cref="TimelineEffectItem"/>.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="EffectItemChangedEventArgs"/> instance containing the event data.</param>
    public delegate void EffectItemChangedEventHandler(object sender, EffectItemChangedEventArgs args);
}
