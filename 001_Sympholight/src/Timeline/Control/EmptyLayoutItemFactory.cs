using Sympholight.Timeline.Control.Model;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// Makes the layout of a sequence no layout was kept for: a layout item of the editor's current
    /// sequence without tracks, registered in the layout map.
    /// </summary>
    internal sealed class EmptyLayoutItemFactory
    {
        private readonly TimeLineEditor _editor;

        internal EmptyLayoutItemFactory(TimeLineEditor editor)
        {
            _editor = editor;
        }

        internal TimelineLayoutItem Create()
        {
            return _editor.LayoutMap.CreateItem(_editor.CurrentSequence);
        }
    }
}
