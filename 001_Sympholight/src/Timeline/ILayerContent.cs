using Sympholight.Timeline.View;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Content shown on a timeline layer; Layer must be set first.
    /// </summary>
    public interface ILayerContent
    {
        /// <summary>
        /// Gets or sets the time line layer level. Apply this property before calling any other member.
        /// Setting the layer via constructor may not be working as expected if the derived class sets 
        /// it to its default value while initializing.
        /// </summary>
        /// <value>The layer.</value>
        TimelineLayer Layer { get; set; }

        /// <summary>
        /// Whether the layer is expanded.
        /// </summary>
        bool IsExpanded { get; set; }
    }
}
