/*
 * Removes a sequence from the design-time content and drops its timeline layout entry, keeping
 * enough data to rebuild both on undo. On the first execute, each dependent object still found by
 * ID is written to a PersistentContentObject. If the sequence has a layout item, it is saved too,
 * and later redos reuse these snapshots. The sequence is then released and removed from its owner.
 * Undo reads the objects back through a PersistentModelReader limited to the recorded content
 * types and resolves pending properties once all are read. It then registers the rebuilt layout
 * item under its content ID.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System;
using System.Collections.Generic;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which removes a sequence together with its dependent objects and its timeline layout.
    /// </summary>
    internal sealed class RemoveSequenceCommand : AbstractCommand
    {
        private readonly DesignTimeContent _designTimeContent;
        private readonly TimeLineEditor _editor;
        private readonly ICollection<Guid> _dependentObjectIds;
        private readonly Guid _sequenceId;
        private List<PersistentContentObject> _persistentObjects;
        private PersistentTimelineLayoutItem _layoutItemData;
        /// <summary>
        /// Filled during execute with the type of each dependent object found, and undo passes
        /// these types to the reader.
        /// </summary>
        private readonly HashSet<ContentObjectType> _contentTypes = new HashSet<ContentObjectType>();

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="designTimeContent">design time container</param>
        /// <param name="sequenceId">id of the sequence which shall be removed</param>
        /// <param name="dependentObjectIds">ids of the objects the sequence depends on</param>
        /// <param name="editor">timeline editor</param>
        /// <param name="focus">delegate which handles focus</param>
        public RemoveSequenceCommand(DesignTimeContent designTimeContent, Guid sequenceId, ICollection<Guid> dependentObjectIds, TimeLineEditor editor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            if (designTimeContent == null)
            {
                throw new ArgumentNullException(nameof(designTimeContent));
            }
            // An empty sequence ID is rejected with ArgumentNullException, just like a null
            // argument.
            if (Guid.Empty == sequenceId)
            {
                throw new ArgumentNullException(nameof(sequenceId));
            }
            if (editor == null)
            {
                throw new ArgumentNullException(nameof(editor));
            }
            _designTimeContent = designTimeContent;
            _sequenceId = sequenceId;
            _dependentObjectIds = dependentObjectIds;
            _editor = editor;
        }

        protected override bool CoreCanExecute()
        {
            // The command can run only while the sequence ID still resolves in the container.
            return _designTimeContent.Find(_sequenceId) != null;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject sequence = _designTimeContent.Find(_sequenceId);
            if (sequence == null)
            {
                return;
            }

            List<DesignTimeContentObject> dependentObjects = new List<DesignTimeContentObject>(_dependentObjectIds.Count);
            // IDs that no longer resolve are skipped, so the snapshot holds only objects that
            // exist at this time.
            foreach (Guid id in _dependentObjectIds)
            {
                DesignTimeContentObject dependentObject = _designTimeContent.Find(id);
                if (dependentObject != null)
                {
                    dependentObjects.Add(dependentObject);
                    _contentTypes.Add(dependentObject.Type);
                }
            }

            // Snapshots are taken only on the first execute, and a redo keeps the data from that
            // first run for the next undo.
            if (_persistentObjects == null)
            {
                _persistentObjects = new List<PersistentContentObject>(_dependentObjectIds.Count);
                foreach (DesignTimeContentObject dependentObject in dependentObjects)
                {
                    // Each dependent object is serialized before the sequence is released and
                    // removed below.
                    _persistentObjects.Add(PersistentModelWriter.GetPersistentObject(dependentObject));
                }
                if (_editor.Model.LayoutDict.TryGetValue(sequence.ID, out TimelineLayoutItem layoutItem))
                {
                    _layoutItemData = new PersistentTimelineLayoutItem();
                    PersistentTimelineLayoutModelWriter.SaveLayout(layoutItem, _layoutItemData);
                    _editor.Model.LayoutDict.Remove(sequence.ID);
                }
            }

            // The layout entry is removed on every execute, including redos where no snapshot is
            // taken.
            _editor.Model.LayoutDict.Remove(sequence.ID);

            // The sequence is released first, and then its owner is asked to suggest release,
            // remove it and clean up, in that order.
            sequence.Release();
            sequence.Owner.SuggestReleaseObject(sequence);
            sequence.Owner.Remove(sequence);
            sequence.Owner.Cleanup();
            dependentObjects.Clear();
        }

        protected override void UnExecuteCore()
        {
            // Undo restores nothing when execute never took a snapshot.
            if (_persistentObjects != null)
            {
                // The reader is limited to the content types recorded during execute.
                PersistentModelReader reader = new PersistentModelReader(_designTimeContent, new List<ContentObjectType>(_contentTypes));
                foreach (PersistentContentObject persistentObject in _persistentObjects)
                {
                    // Each object that is read back and is not a sequence gets one Release call,
                    // while sequence objects are left as read.
                    if (reader.ReadContentObject(persistentObject, out DesignTimeContentObject contentObject) && !contentObject.Type.ContentClass.IsKindOf(Sequence.Class))
                    {
                        contentObject.Release();
                    }
                }
                // Pending properties are resolved only after every object has been read, so
                // properties left pending during reading are resolved against the full restored
                // set.
                reader.ResolvePendingProperties();

                if (_layoutItemData != null && A.PersistentTimelineLayoutModelReader.ReadItem(_layoutItemData, _designTimeContent, _editor, null, out TimelineLayoutItem layoutItem))
                {
                    // The rebuilt layout item is stored under its ContentID, replacing any entry
                    // already under that key.
                    _editor.Model.LayoutDict[layoutItem.ContentID] = layoutItem;
                }
            }
        }
    }
}
