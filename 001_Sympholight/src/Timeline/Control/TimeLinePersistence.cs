/*
 * Tracks the timeline's editable state for the show: a dirty flag with a change timestamp, and a
 * dictionary of layout items keyed by content ID. Saving and loading are handed to
 * persistent-model writer and reader objects. GetLayoutItem hands out registered copies of stored
 * layouts, or an empty layout item when none is stored.
 */
using System;
using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace Sympholight.Timeline.Control
{
	internal sealed partial class TimeLinePersistence : Torverex.Scripting.Compatibility.IEditableModel
	{
		private bool isDirty;
		private long lastChange;
		private readonly Sympholight.Timeline.Control.TimeLineEditor editor;
		private readonly Sympholight.Timeline.TimeLineControl control;
		private readonly Dictionary<Guid, TimelineLayoutItem> layoutDict;
		private bool modifiedDuringLoad;

		public TimeLinePersistence(Sympholight.Timeline.Control.TimeLineEditor editor, Sympholight.Timeline.TimeLineControl control)
		{
			this.editor = editor;
			this.control = control;
			this.layoutDict = new Dictionary<Guid, TimelineLayoutItem>();
		}

		public Sympholight.Timeline.Control.TimeLineEditor Editor => editor;

		public Sympholight.Timeline.TimeLineControl Control => control;

		internal Dictionary<Guid, TimelineLayoutItem> LayoutDict => layoutDict;

		public bool IsDirty
		{
			get => isDirty;
			set
			{
				// Each set to true refreshes LastChange, even when the flag is already dirty.
				// IsDirtyChanged fires only when the flag actually changes.
				if (value)
				{
					LastChange = HighResolutionCounter.ClockMicroseconds;
				}
				if (isDirty != value)
				{
					isDirty = value;

					IsDirtyChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public long LastChange
		{
			get => lastChange;
			set
			{
				lastChange = value;
				// Raises the shared timestamp to this value but never lowers it. For example, a
				// shared value of 500 stays 500 when the new value is 300.
				Torverex.Scripting.Compatibility.EditableModelCommon.LastChange = Math.Max(Torverex.Scripting.Compatibility.EditableModelCommon.LastChange, value);
			}
		}

		public bool ModifiedDuringLoad
		{
			get => modifiedDuringLoad;
			set => modifiedDuringLoad = value;
		}

		public event EventHandler IsDirtyChanged;

		public void Reset()
		{
			this.Clear();
		}

		public void Clear()
		{
			// Drops the stored layouts first and then clears the editor. Reset does the same.
			this.LayoutDict.Clear();
			this.Editor.Clear();
		}

		/// <summary>
		/// The timeline layouts as the show saves them (a snapshot, for the undo of a layout change).
		/// </summary>
		public IPersistentModel SaveToPersistentModel()
		{
			return new PersistentTimelineLayoutModelWriter(this).SaveToPersistentModel();
		}

		/// <summary>
		/// Loads timeline layouts as the show loads them, against the editor's content.
		/// </summary>
		public bool LoadFromPersistentModel(IPersistentModel persistentModel)
		{
			return new A.PersistentTimelineLayoutModelReader(this, editor.GetCurrentDesignTimeContent()).LoadFromPersistentModel(persistentModel);
		}

		public HashSet<Guid> GetContentElements()
		{
			var result = new HashSet<Guid>();

			// Unions the content IDs of each stored item, so an ID shared by several items appears
			// once.
			foreach (var item in LayoutDict.Values)
			{
				result.UnionWith(item.GetContentElements());
			}

			return result;
		}

		internal TimelineLayoutItem GetLayoutItem(Guid itemID, Dictionary<DesignTimeContentObject, DesignTimeContentObject> designTimeMapping)
		{
			TimelineLayoutItem result = null;

			if (LayoutDict.TryGetValue(itemID, out TimelineLayoutItem layoutItem))
			{
				// The stored item itself is not returned. The editor's layout map copies it using
				// designTimeMapping and registers the copy.
				result = Editor.LayoutMap.CopyAndRegisterItem(layoutItem, designTimeMapping, true);
			}

			//if nothing has been found, use an empty layoutItem
			if(result == null)
			{
				result = new EmptyLayoutItemFactory(Editor).Create();
			}

			return result;
		}

		public void RemoveLayoutFromLayoutDict(TimelineLayoutItem effectLayoutItem)
		{
			if (effectLayoutItem != null)
			{
				LayoutDict.Remove(effectLayoutItem.ContentID);
			}
		}

		internal void AddLayoutToLayoutDict(TimelineLayoutItem layoutItem)
		{
			if (layoutItem != null)
			{
				// Entries are keyed by ContentID, so a later item with the same content replaces
				// the earlier one. RemoveLayoutFromLayoutDict removes by the same key.
				LayoutDict[layoutItem.ContentID] = layoutItem;
			}
		}
	}
}
