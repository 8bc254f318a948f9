/*
 * A timeline item that adds, clears, fetches and counts the layers it holds.
 */
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.View
{
    public interface ITimelineLayeredItem
    {
        ItemLayer AddNewLayer(ILayerContent content, int nr);

        void ClearLayers();

        ItemLayer GetLayer(int index);

        int GetRequiredLayers(int level);
    }
}
