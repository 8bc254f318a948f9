using Torverex.Base.Data.Arrangement;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Timeline.Control.Model;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// What the timeline control's commands share: the delegate that brings the sequence tab to
    /// the front when one of its commands is undone or redone, and resizing effects to their
    /// fixtures.
    /// </summary>
    internal static class TimelineCommandHelper
    {
        /// <summary>
        /// Set when the timeline control is initialized.
        /// </summary>
        internal static CommandManager.FocusDelegate TabSelector { get; set; }

        /// <summary>
        /// Moves and sizes a 2D or 3D channel group effect item to the box around the fixtures of
        /// its track's group, as one undoable command each, then does the same for the items on
        /// its own tracks; for the sequence layout, every item of the sequence.
        /// </summary>
        internal static void ResizeToFixtures(TimelineLayoutItem item, ICommandManager commandManager)
        {
            if (item == null)
            {
                return;
            }

            var group = (item.Parent as TimelineLayoutTrack)?.Group;
            if (group != null && item.Content != null)
            {
                ResizeToGroup(item, group, commandManager);
            }

            foreach (var child in item.Children)
            {
                if (child is TimelineLayoutTrack track)
                {
                    ResizeToFixtures(track, commandManager);
                }
            }
        }

        internal static void ResizeToFixtures(TimelineLayoutTrack track, ICommandManager commandManager)
        {
            if (track == null)
            {
                return;
            }

            foreach (var child in track.Children)
            {
                ResizeToFixtures(child as TimelineLayoutItem, commandManager);
            }
        }

        /// <summary>
        /// The item is centred on the box and takes its size; a group whose box is flat (0.1 or
        /// less along an axis) leaves the item as it is.
        /// </summary>
        private static void ResizeToGroup(TimelineLayoutItem item, LayoutGroup group, ICommandManager commandManager)
        {
            var content = item.Content;
            if (content.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                Rect2D box = group.Layout.GetFullBoundingBox2D(group.Items);
                if (box.Width > 0.1 && box.Height > 0.1)
                {
                    var size = new Vector2D(box.Width, box.Height);
                    var position = new Vector2D(box.Left, box.Bottom) + size / 2.0;
                    commandManager.RecordCommand(new ResizeAndMoveSequenceItemCommand2D(content, position, size, item.Editor));
                }
            }
            else if (content.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                Cube3D box = group.Layout.GetFullBoundingBox3D(group.Items);
                if (box.SizeX > 0.1 && box.SizeY > 0.1 && box.SizeZ > 0.1)
                {
                    var size = new Vector3D(box.SizeX, box.SizeY, box.SizeZ);
                    var position = new Vector3D(box.Left, box.Bottom, box.Back) + size / 2.0;
                    commandManager.RecordCommand(new ResizeAndMoveSequenceItemCommand3D(content, position, size, item.Editor));
                }
            }
        }
    }
}
