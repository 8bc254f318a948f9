using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System.Windows.Automation;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Inserts a track under a parent layout item, either relative to an existing track plus an
    /// offset or at a fixed index.
    /// </summary>
    public class CreateTrackCommand : AbstractCommand
    {
        private readonly Sympholight.Timeline.Control.TimeLineEditor _editor;
        private readonly DesignTimeContent _designTimeContent;

        /// <summary>
        /// The guid for the new track to create.
        /// </summary>
        private readonly Guid _newTrackGuid;

        /// <summary>
        /// When empty, _trackIndex decides the position; when set, the position is the index of
        /// this track plus _trackOffset, worked out again on every execute.
        /// </summary>
        private readonly Guid _offsetStartTrackId;

        /// <summary>
        /// Offset the new track should have from the end of the existing track with the <see cref="_offsetStartTrackId"/>
        /// </summary>
        private readonly int _trackOffset;

        /// <summary>
        /// Gui of the parent item that should contain the new track.
        /// </summary>
        private Guid _parentId;

        private Guid _groupId;
        private Guid _groupLayoutId;

        /// <summary>
        /// Reference to the object that contains the timeline the new track should be created in.
        /// </summary>
        private DesignTimeContentObject _groupContent;

        /// <summary>
        /// This item will be released when undoing the track creation, so that re-do creates identical items.
        /// </summary>
        private PersistentTimelineLayoutTrack _trackContent;

        /// <summary>
        /// Guid of the newly created track so that it can be found when trying to undo the track creation.
        /// </summary>
        private Guid _createdTrackGuid;

        private readonly int _trackIndex;

        public CreateTrackCommand(TrackVM trackVM, Guid newTrackGuid, int offset, Sympholight.Timeline.Control.TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // With a group, only its IDs are kept and the group is looked up again on create;
            // without one, the track's own content object is held directly.
            if (trackVM.Group != null)
            {
                _groupLayoutId = trackVM.Group.Layout.ID;
                _groupId = trackVM.Group.ID;
            }
            else
            {
                _groupContent = trackVM.TrackModel.Content;
            }

            _editor = editor;
            _designTimeContent = _editor.GetCurrentDesignTimeContent();
            _trackOffset = offset;
            _offsetStartTrackId = trackVM.TrackModel.ID;
            // The parent is stored by ID, so execute and undo both resolve it afresh through the
            // editor.
            _parentId = trackVM.TrackModel.Parent.ID;
            _newTrackGuid = newTrackGuid;
        }

        public CreateTrackCommand(Guid groupId, Guid groupLayoutId, Guid newTrackGuid, Guid offsetStartTrackId, int offset, Sympholight.Timeline.Control.TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _groupLayoutId = groupLayoutId;
            _groupId = groupId;

            _editor = editor;
            _designTimeContent = _editor.GetCurrentDesignTimeContent();
            _trackOffset = offset;
            _newTrackGuid = newTrackGuid;
            _offsetStartTrackId = offsetStartTrackId;
            var offsetTrack = _editor.FindTreeItemFromTimeline(_offsetStartTrackId) as TimelineLayoutTrack;
            if (offsetTrack?.Parent == null)
            {
                throw new ArgumentException("Offset Track needs a parent.");
            }
            // This cast throws unless the offset track's parent is a TimelineLayoutItem.
            var offsetTrackParent = (TimelineLayoutItem)offsetTrack.Parent;
            _parentId = offsetTrackParent.ID;
        }

        public CreateTrackCommand(Guid groupId, Guid groupLayoutId, Guid newTrackGuid, int index, Guid parentId, Sympholight.Timeline.Control.TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _groupLayoutId = groupLayoutId;
            _groupId = groupId;

            _editor = editor;
            _designTimeContent = _editor.GetCurrentDesignTimeContent();
            _trackIndex = index;
            // A zero offset makes index + _trackOffset equal to the given index.
            _trackOffset = 0; // Offset is not used
            _newTrackGuid = newTrackGuid;
            _parentId = parentId;
        }

        protected override void ExecuteCore()
        {
            var parent = _editor.FindTreeItemFromTimeline(_parentId) as TimelineLayoutItem;

            if (parent != null)
            {
                var index = _trackIndex;

                if (_offsetStartTrackId != Guid.Empty)
                {
                    var offsetTrack = _editor.FindTreeItemFromTimeline(_offsetStartTrackId) as TimelineLayoutTrack;
                    // Recomputed on every execute because other commands may have moved tracks
                    // since; if the offset track is gone, IndexOf gives -1 and with offset 1 the
                    // track lands at 0.
                    index = parent.Children.IndexOf(offsetTrack);
                }

                TimelineLayoutTrack newTrack;
                // The first execute builds a fresh track and saves a persistent copy of it; later
                // executes load that copy so redo gives back an identical track with the same
                // items.
                if (_trackContent == null)
                {
                    // Create New Track
                    newTrack = CreateNewTrack();
                    _editor.InsertTrackInTimeline(parent, newTrack, index + _trackOffset);

                    // Save our newly created Track for re-creation when re-doing.
                    _trackContent = new PersistentTimelineLayoutTrack {Items = new List<PersistentTimelineLayoutItem>()};
                    Sympholight.Timeline.Control.PersistentTimelineLayoutModelWriter.SaveTrack(newTrack, _trackContent);
                    // The actual ID of the created track is kept for undo, since the layout map
                    // may not give it _newTrackGuid.
                    _createdTrackGuid = newTrack.ID;
                }
                else
                {
                    newTrack = _editor.LayoutMap.Persistent2LayoutObject(_trackContent, _designTimeContent);

                    if (newTrack == null)
                    {
                        // A saved copy that fails to load would break redo, so this is raised as
                        // an error and not skipped.
                        throw new InvalidOperationException("CreateTrackCommand: Tried to load Track but failed, cannot be true!");
                    }
                    _editor.InsertTrackInTimeline(parent, newTrack, index + _trackOffset);
                    _createdTrackGuid = newTrack.ID;
                }
            }
            else
            {
                throw new InvalidOperationException("CreateTrackCommand: Track Parent does not exist.");
            }
        }

        protected override void UnExecuteCore()
        {
            var trackAlpha = _editor.FindTreeItemFromTimeline(_parentId) as TimelineLayoutItem;

            // Undo only removes a track that is still a child of the same parent; if the parent or
            // the track is gone it does nothing.
            var track = trackAlpha?.GetChildById(_createdTrackGuid) as TimelineLayoutTrack;

            if (track != null)
            {
                _editor.RemoveTrackFromTimeline(track);
            }
        }

        /// <summary>
        /// Create a new track with Guid <see cref="_newTrackGuid" /> for the group <see cref="_groupId" /> of the layout
        /// <see cref="_groupLayoutId" />, or for <see cref="_groupContent" /> if there is no group.
        /// </summary>
        private TimelineLayoutTrack CreateNewTrack()
        {
            TimelineLayoutTrack newTrack = null;

            if (_groupId != Guid.Empty)
            {
                var group = _editor.LayoutEditor.FindGroupInLayout(_groupLayoutId, _groupId);
                newTrack = _editor.LayoutMap.DuplicateLayoutObject(group, _newTrackGuid);
            }

            else if (_groupContent != null)
            {
                newTrack = _editor.LayoutMap.DuplicateLayoutObject(_groupContent, _newTrackGuid);
            }

            if (newTrack != null)
            {
                // The view model link is cleared so the new track gets no view model belonging to
                // another track.
                newTrack.TrackVm = null;
            }

            return newTrack;
        }
    }
}
