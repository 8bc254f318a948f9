/*
 * Undoable command that deletes a sequence together with a set of related content objects and its
 * timeline layout item. The first execute writes each related object and the layout item to
 * persistent form before removing them. Undo reads those objects back, puts the layout item back
 * into the editor's map and returns the sequence to the caller's sequence collection. The sequence
 * is found by its identifier string rather than a GUID, so both CoreCanExecute and execute depend
 * on that identifier still resolving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbevelCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Renbevel.Undo;
using Renbevel.Timeline.Control.Model;

namespace Renbevel.Timeline.Control.Undo
{
	public class RemoveSequenceCommand : AbstractCommand
	{
		#region Fields

		private readonly DesignTimeContent _designTimeContentModel;
		private readonly TimeLineEditor _editor;
		private readonly ICollection<DesignTimeContentObject> _sequences;
		private readonly ICollection<Guid> _relevantObjects;
		private readonly String _sequenceIdentifier;
		private readonly String _sequenceNamePrefix;
		private List<PersistentContentObject> _relevantObjectsBackup;
		private PersistentTimelineLayoutItem _sequenceTrackBackup;
		/// <summary>
		/// Gathers the type of every object removed, across all executes, so the reader in undo is
		/// given each type it may need to recreate.
		/// </summary>
		private readonly HashSet<ContentObjectType> _modelTypes = new HashSet<ContentObjectType>();

		#endregion Fields

		#region Constructors

		public RemoveSequenceCommand(DesignTimeContent designTimeContentModel, String identifier, String sequenceNamePrefix,
			ICollection<DesignTimeContentObject> sequences, ICollection<Guid> relevantObjects,
			TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			if (null == designTimeContentModel)
			{
				throw new ArgumentNullException("designTimeContentModel");
			}

			if (String.IsNullOrEmpty(identifier))
			{
				throw new ArgumentNullException("identifier");
			}

			if (String.IsNullOrEmpty(sequenceNamePrefix))
			{
				throw new ArgumentNullException("sequenceNamePrefix");
			}

			if (null == sequences)
			{
				throw new ArgumentNullException("sequences");
			}

			if (null == editor)
			{
				throw new ArgumentNullException("editor");
			}

			_designTimeContentModel = designTimeContentModel;
			_sequenceIdentifier = identifier;
			_sequenceNamePrefix = sequenceNamePrefix;
			_sequences = sequences;
			_relevantObjects = relevantObjects;
			_editor = editor;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override Boolean CoreCanExecute()
		{
			return null != _designTimeContentModel.GetObjectByIdentifier(_sequenceIdentifier);
		}

		protected override void ExecuteCore()
		{
			DesignTimeContentObject contentObject = _designTimeContentModel.GetObjectByIdentifier(_sequenceIdentifier);
			if (null == contentObject)
			{
				return;
			}

			// IDs that no longer resolve are skipped, so only objects that still exist are backed
			// up and removed.
			var objects = new List<DesignTimeContentObject>(_relevantObjects.Count);
			foreach (var objectGuid in _relevantObjects)
			{
				var obj = _designTimeContentModel.Find(objectGuid);

				if (null != obj)
				{
					objects.Add(obj);
					_modelTypes.Add(obj.Type);
				}
			}

			// The backup is taken only on the first execute; a redo reuses it, and the layout item
			// is removed from the map on every execute.
			if (_relevantObjectsBackup == null)
			{
				_relevantObjectsBackup = new List<PersistentContentObject>(_relevantObjects.Count);
				var writer = new RenbevelCore.ContentModel.PersistentModelWriter(_designTimeContentModel);

				foreach (var obj in objects)
				{
					_relevantObjectsBackup.Add(writer.GetPersistentObject(obj));
				}

				TimelineLayoutItem layoutItem;
				if (_editor.LayoutItemMap.TryGetValue(contentObject.ID, out layoutItem))
				{
					_sequenceTrackBackup = new PersistentTimelineLayoutItem();
					PersistentModelWriter.WriteLayoutItem(layoutItem, _sequenceTrackBackup);
					_editor.LayoutItemMap.Remove(contentObject.ID);
				}
			}

			_editor.LayoutItemMap.Remove(contentObject.ID);

			for (var i = 0; i < objects.Count; i++)
			{
				_designTimeContentModel.Remove(objects[i]);
			}
			// The sequence's own reference is released, and its owner is asked to release and
			// clean it up, before the sequence is removed from the model and from the caller's
			// collection.
			contentObject.Release();
			contentObject.Owner.SuggestReleaseObject(contentObject);
			contentObject.Owner.Cleanup();
			_designTimeContentModel.Remove(contentObject);
			_sequences.Remove(contentObject);

			objects.Clear();
		}

		protected override void UnExecuteCore()
		{
			// There is nothing to restore when no execute ever reached the backup step.
			if (_relevantObjectsBackup == null)
			{
				return;
			}

			DesignTimeContentObject sequenceObject = null;

			var reader = new RenbevelCore.ContentModel.PersistentModelReader(_designTimeContentModel, new List<ContentObjectType>(_modelTypes));

			foreach (var persObj in _relevantObjectsBackup)
			{
				DesignTimeContentObject readObj;
				if (reader.ReadContentObject(persObj, out readObj))
				{
					if (readObj.Type.ContentClass.IsKindOf(RenbevelCore.Sequencer.ContentModel.Sequence.Class))
					{
						// The restored sequence is recognised by its class, not by its ID; if
						// several backed-up objects are sequences, the last one read is the one
						// added back.
						sequenceObject = readObj;
					}
				}
			}

			// Runs once after every object has been read, so properties that refer to other
			// restored objects can be settled whatever the read order was.
			reader.ResolvePendingProperties();

			if (_sequenceTrackBackup != null)
			{
				TimelineLayoutItem item;
				if (PersistentModelReader.ReadLayoutItem(_sequenceTrackBackup, _designTimeContentModel, _editor, out item))
				{
					// The map is keyed by content ID, the same key that execute removed.
					_editor.LayoutItemMap[item.ContentID] = item;
				}
			}

			if (sequenceObject != null)
			{
				_sequences.Add(sequenceObject);
			}
		}

		#endregion AbstractCommand members
	}
}
