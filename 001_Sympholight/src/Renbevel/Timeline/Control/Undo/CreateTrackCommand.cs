/*
 * Undoable command that inserts a copy of an existing track into the same parent item, at an
 * offset from the original's position. The first execute duplicates the track's group or content
 * under the new GUID, inserts it and writes it to a persistent snapshot. A redo rebuilds the track
 * from that snapshot instead of duplicating it again. Undo finds the inserted track under the
 * parent by its layout ID and disposes it.
 */
using System;
using System.Collections.Generic;
using RenbevelCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Renbevel.Timeline.Control.Model;
using Renbevel.Timeline.Control.TimelineVM;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	public class CreateTrackCommand : AbstractCommand
	{
		#region Fields

		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _designTimeContent;

		private readonly Guid _originalTrackId;
		private Guid _parentItemID;
		private readonly Guid _newTrackId;
		/// <summary>
		/// Added to the original track's child index. With the original at index 2, an offset of 1
		/// puts the copy at 3, right after it, and an offset of 0 puts it at 2, in front of it.
		/// </summary>
		private readonly Int32 _offset;
		private PersistentTimelineLayoutTrack _persistentTrack;
		private Guid _newLayoutId = Guid.Empty;

		#endregion Fields

		#region Constructors

		public CreateTrackCommand(TrackVM trackVM, Guid newTrackGuid, Int32 offset, DesignTimeContent designTimeContent, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_designTimeContent = designTimeContent;
			_offset = offset;

			_originalTrackId = trackVM.TrackModel.ID;
			_parentItemID = trackVM.TrackModel.Parent.ID;
			_newTrackId = newTrackGuid;
		}
		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			var trackObject = _editor.GetLayoutObject(_originalTrackId) as TimelineLayoutTrack;

			if (trackObject?.Parent != null)
			{
				var item = (TimelineLayoutItem)trackObject.Parent;
				// The parent ID is refreshed on each execute so that undo searches the item that
				// actually received the track.
				_parentItemID = item.ID;

				var itemIndex = item.Children.IndexOf(trackObject);
				if (_persistentTrack == null)
				{
					var newLayoutObject = GetNewLayoutObject(trackObject);

					_editor.AddLayoutObject(item, newLayoutObject, (itemIndex + _offset));

					// save properties to persistent track element
					_persistentTrack = new PersistentTimelineLayoutTrack { Items = new List<PersistentTimelineLayoutItem>() };
					// The snapshot is taken after insertion, so it records the track as it was
					// added to the item.
					PersistentModelWriter.WriteLayoutTrack(newLayoutObject, _persistentTrack);

					_newLayoutId = newLayoutObject.ID;
				}
				else
				{
					var newLayoutObject = _editor.LayoutMap.Persistent2LayoutObject(_persistentTrack, _designTimeContent, _editor.GetOrCreateRuntimeContent());

					if (newLayoutObject == null)
					{
						throw new InvalidOperationException("Failed to re-create tracks from persistent layout from redo command");
					}

					_editor.AddLayoutObject(item, newLayoutObject, (itemIndex + _offset));

					_newLayoutId = newLayoutObject.ID;
				}
			}
			else
			{
				throw new InvalidOperationException("CreateTrackCommand: trying to create a track inside of a null-parent");
			}
		}

		protected override void UnExecuteCore()
		{
			var parentItem = _editor.GetLayoutObject(_parentItemID) as TimelineLayoutItem;
			var deletedObj = (TimelineLayoutTrack)parentItem?.GetChildById(_newLayoutId);

			if (deletedObj != null)
			{
				_editor.DisposeLayoutObject(deletedObj);
			}
		}

		#endregion AbstractCommand members

		#region Methods

		private TimelineLayoutTrack GetNewLayoutObject(TimelineLayoutTrack originalLayout)
		{
			TimelineLayoutTrack retVal = null;

			if (null != originalLayout.Group)
			{
				retVal = _editor.LayoutMap.DuplicateLayoutObject(originalLayout.Group, _newTrackId);
			}
			else if (null != originalLayout.Content)
			{
				retVal = _editor.LayoutMap.DuplicateLayoutObject(originalLayout.Content, _newTrackId);
			}

			if (retVal != null)
			{
				// The view model link is cleared on the copy. Group takes precedence over Content,
				// and the method returns null when neither is set.
				retVal.TrackVm = null;
			}

			return retVal;
		}

		#endregion Methods
	}
}
