using Torverex.OldRenderEngine.Sequencer.ContentModel;

namespace Sympholight.Timeline
{
    /// <summary>
    /// A fade region of an effect item, holding its view and interpolation type.
    /// </summary>
    public interface IFadeRegion
    {
        /// <summary>
        /// Gets or sets the layer of the fade of the effect item.
        /// </summary>
        /// <value>
        /// The layer of the fade.
        /// </value>
        FadeRegion RegionView { get; set; }

        /// <summary>
        /// Gets or sets the type of the fade.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        InterpolationType Type { get; set; }
    }
}
