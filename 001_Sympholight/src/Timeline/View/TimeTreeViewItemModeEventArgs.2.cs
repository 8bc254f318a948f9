
/*
 * The handler signature for time tree view item mode events.
 */
namespace Sympholight.Timeline.View
{
    public delegate void TimeTreeViewItemModeEventHandler(object sender, TimeTreeViewItemModeEventArgs args);
}
