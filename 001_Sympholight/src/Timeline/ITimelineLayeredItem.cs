using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Interface for items that are layered.
    /// </summary>
    public interface ITimelineLayeredItem
    {
        /// <summary>
        /// Adds a new layer.
        /// </summary>
        /// <param name="content">The content that represents the layer.</param>
        /// <param name="nr">The nr.</param>
        /// <returns>The list containing the layer items in correct order.</returns>
        ItemLayer AddNewLayer(ILayerContent content, int nr);

        /// <summary>
        /// Clears the layers.
        /// </summary>
        void ClearLayers();

        /// <summary>
        /// Gets the layer at index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The layer.</returns>
        ItemLayer GetLayer(int index);

        /// <summary>
        /// Gets the required total layers for the automatic generated ones.
        /// </summary>
        /// <param name="level">The maximum depth of nested item layers of the preset.</param>
        /// <returns>The total required layers.</returns>
        int GetRequiredLayers(int level);
    }
}
