/*
 * The timeline drag-drop steps (create data, validate, insert track) and their handler delegate.
 */
namespace Sympholight.Timeline.View
{
    public enum TimelineDragDropAction
    {
        CreateData,
        Validate,
        InsertTrack,
    }

    public delegate void TimelineDragDropEventHandler(object sender, TimelineDragDropEventArgs args);
}
